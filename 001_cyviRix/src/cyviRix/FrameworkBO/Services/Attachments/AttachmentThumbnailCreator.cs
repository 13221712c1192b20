using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Services.Attachments;

public static class AttachmentThumbnailCreator
{
	public static void CreateThumbnail(cyviRix.Prm.BusinessObject.Attachment attachment, byte[] content)
	{
		if (content != null && content.Length != 0)
		{
			using MemoryStream memoryStream = new MemoryStream(content);
			try
			{
				// Any decode failure (content that is not an image, unsupported format) lands in
				// the empty catch, leaving the attachment without a thumbnail rather than failing
				// creation.
				using (Image source = new Bitmap(memoryStream))
				{
					using Image image = ThumbnailGenerator.CreateThumbnail(source);
					using MemoryStream memoryStream2 = new MemoryStream();
					image.Save(memoryStream2, ImageFormat.Jpeg);
					attachment.ThumbnailAttachmentContent = memoryStream2.ToArray();
					// Thumbnails are always saved as JPEG, so the type is fixed regardless of the
					// source format.
					attachment.ThumbnailAttachmentContentType = ".jpeg";
				}
			}
			catch
			{
			}
		}
	}
}
