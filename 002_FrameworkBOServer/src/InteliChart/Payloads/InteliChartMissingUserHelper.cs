using cyviRix.Prm.BusinessObject;

using Neo.Core;
using Neo.Framework;

namespace FrameworkBO.Server.InteliChart.Payloads
{
	/// <summary>
	/// Tracks whether the placeholder missing-user record can be sent, or has already been sent, to
	/// the portal.
	/// </summary>
	public static class InteliChartMissingUserHelper
	{
		/// <summary>
		/// ForeignObjectName used in IcRelTransacted for the missing user
		/// </summary>
		public const string MissingUserTable = "MissingUser";

		/// <summary>
		/// Check that the practice has been transmitted to the Ic Application
		/// </summary>
		public static bool CanSend(ObjectContext objectContext)
		{
			// Nothing may be sent until a SavePractice row exists and is marked Transmitted. A
			// missing row counts as not sendable.
			IcTransacted icTransacted = new IcTransactedFactory(objectContext)?
				.FindFirst("InteliChartApiName = {0}"
					, "SavePractice");

			if (icTransacted == null)
			{
				return false;
			}

			return icTransacted.Transmitted;
		}

		/// <summary>
		/// Check if the user has been Transmitted
		/// </summary>
		public static bool HasBeenSent(ObjectContext objectContext)
		{
			// Sent means an IcRelTransacted row links the fixed missing-user guid to the
			// MissingUser object name.
			return new IcRelTransactedFactory(objectContext)?
				.FindFirst("ForeignObjectUid = {0} AND ForeignObjectName = {1}"
					, SystemGuid.InteliChartMissingUser
					, MissingUserTable)
				!= null;
		}
	}
}
