/*
 * Draws an attachment's ink strokes onto its picture and returns a new bitmap, which the caller
 * must dispose. The two-argument Combine picks the picture bytes and decodes them through
 * ImageContext. It then draws the raw attachment's ink over a copy with a renderer scaled by 96 /
 * DPI. The three-argument Combine works out that DPI from the picture's width instead.
 */
using System.Drawing;
using Microsoft.Ink;
using System.IO;
using cyviRix.Prm.BusinessObject;
using System;
using Neo.Core;


namespace FrameworkBO.Util.AttachmentHelper
{
    public class CombineImageAndInk
    {
        public CombineImageAndInk()
        {
        }

        /// <summary>
        /// Decodes the bytes into a bitmap; if Bitmap cannot read them, the exception is swallowed
        /// and null is returned.
        /// </summary>
        protected Image ImageContext(byte[] value)
        {
            using (MemoryStream stm = new System.IO.MemoryStream(value))
            {
                try
                {
                    using (Bitmap source = new Bitmap(stm))
                    {
                        // A Bitmap built from a stream needs that stream for as long as it lives,
                        // so a copy is returned and the stream-backed source is disposed.
                        return new Bitmap(source);
                    }
                }
                catch
                {
                    return null;
                }
            }
        }


        /// <summary>
        /// The image with its ink, the ink drawn on a surface <paramref name="override_ink_width_to_relate_with_original_image"/>
        /// pixels wide scaled to the image's own width; 0 combines at <paramref name="XDPI"/> as the two-argument form does.
        /// </summary>
        public Image Combine(Attachment attachment, float XDPI = 0, float override_ink_width_to_relate_with_original_image = 0)
        {
            if (override_ink_width_to_relate_with_original_image == 0)
                return Combine(attachment, XDPI);
            float width;
            using (Image unscaled = Combine(attachment, 0f))
                width = unscaled.Width;
            // The DPI passed on is 96 * override / width, so the renderer scale 96 / DPI works out
            // to width / override. For example, a 1000-pixel picture with ink drawn on a 500-pixel
            // surface gives DPI 48 and scale 2. The first call is only used to measure the width.
            return Combine(attachment, 96f * override_ink_width_to_relate_with_original_image / width);
        }

        public Image Combine(Attachment attachment, float XDPI)
        {
            Image attachmentImage = null;
            // The graphic note's content is used when present. A recorded size of zero with a file
            // path means the file is read. Otherwise the raw attachment's content is used.
            if (attachment.GraphicNoteUid != Guid.Empty && attachment.GraphicNote.AttachmentContent != null)
            {
                attachmentImage = ImageContext(attachment.GraphicNote.AttachmentContent);
            }
            else if (attachment.AttachmentContentSizeNull.HasValue && attachment.AttachmentContentSize == 0 && !string.IsNullOrEmpty(attachment.FilePath))
            {
                // The attachment is not stored in the database, so grab it directly from it's location on disk.
                using (FileStream fStream = new FileStream(attachment.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    byte[] attachmentContext = new byte[fStream.Length];
                    fStream.Read(attachmentContext, 0, (int)fStream.Length);
                    attachmentImage = ImageContext(attachmentContext);
                }
            }
            else
            {
                attachmentImage = ImageContext(attachment.RawAttachment.AttachmentContent);
            }
            using (Ink ink = new Ink())
            {
                // With no stored ink the stroke collection stays empty, and the picture comes back
                // without marks.
                if (attachment.RawAttachment.InkImage != null)
                {
                    ink.Load(attachment.RawAttachment.InkImage);
                }
                // Drawing goes onto this copy, and the decoded source is disposed in the finally
                // block, so the caller owns only the returned image.
                Image image = new Bitmap(attachmentImage);

                try
                {
                    float scaleFactor = 1f;
                    if (XDPI != 0)
                    {
                        scaleFactor = (96 / XDPI) * scaleFactor;
                    }
                    Renderer ir = new Renderer();
                    using (Graphics g = Graphics.FromImage(image))
                    {
                        ir.Scale(scaleFactor, scaleFactor);
                        ir.Draw(g, ink.Strokes);
                        return image;
                    }
                }
                finally
                {
                    if (attachmentImage != null)
                    {
                        attachmentImage.Dispose();
                    }
                }

            }
        }
    }
}
