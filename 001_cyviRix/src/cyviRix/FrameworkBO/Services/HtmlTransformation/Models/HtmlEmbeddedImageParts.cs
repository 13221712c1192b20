using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.HtmlTransformation.Models
{
	public class HtmlEmbeddedImageParts
	{
		public string HtmlContent { get; private set; }

		/// <summary>
		/// The constructor always replaces this initial list. When no attachments are given,
		/// HtmlAttachments becomes null, not empty.
		/// </summary>
		public List<HtmlImageAttachment> HtmlAttachments { get; private set; } = new List<HtmlImageAttachment>();

		public HtmlEmbeddedImageParts(string htmlContent, List<HtmlImageAttachment> attachments = null)
		{
			HtmlContent = htmlContent;
			HtmlAttachments = attachments;
		}

		/// <summary>
		/// CID holds the content id that the HTML can point to for an inline image. Base64Content
		/// carries the image bytes as base64 text.
		/// </summary>
		public class HtmlImageAttachment
		{
			public string FileName { get; private set; }
			public string Base64Content { get; private set; }
			public string Type { get; private set; }
			public string Disposition { get; private set; }
			public string CID { get; private set; }

			public HtmlImageAttachment(string fileName, string base64Content, string type, string disposition, string cid)
			{
				FileName = fileName;
				Base64Content = base64Content;
				Type = type;
				Disposition = disposition;
				CID = cid;
			}
		}
	}
}
