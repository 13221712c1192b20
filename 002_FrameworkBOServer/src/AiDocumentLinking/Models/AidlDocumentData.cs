namespace FrameworkBO.Server.AiDocumentLinking.Models
{
	/// <summary>
	/// Raw file bytes with a name, a MIME type and an optional page count.
	/// </summary>
	public class AidlDocumentData
	{
		public string FileName { get; set; }
		public string MimeType { get; set; }
		public byte[] Content { get; set; }
		public int? Pages { get; set; }
	}
}
