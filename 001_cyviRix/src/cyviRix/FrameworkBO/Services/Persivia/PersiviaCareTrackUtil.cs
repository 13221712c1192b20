/*
 * Formats visit, customer and session ids into one log line; RequestIds simply carries those three
 * strings.
 */
namespace cyviRix.FrameworkBO.Services.Persivia
{
	internal static class PersiviaCareTrackUtil
	{
		/// <summary>
		/// Null values appear as empty text, and the result ends with a trailing space.
		/// </summary>
		public static string FormatIdText(RequestIds requestIds)
		{
			return $"VisitProcedureUid {requestIds.VisitUId} " +
			       $"CustomerUUId {requestIds.CustomerUUId} SessionUUId {requestIds.SessionUUId} ";
		}

		public class RequestIds
		{
			public string VisitUId { get; set; }
			public string CustomerUUId { get; set; }
			public string SessionUUId { get; set; }
		}
	}
}
