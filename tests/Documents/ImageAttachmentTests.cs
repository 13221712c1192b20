/*
 * Tests PrmImageUtilities against attachments stored through the object context: measuring,
 * thumbnailing, rotating, taking one page of a two-page TIFF, and a vertical flip. Each test
 * starts the server host and saves an attachment group, an attachment and its raw bytes. It then
 * opens PrmImageUtilities over a DBContext on the cyviRix database. GetImageInformationEx(uid)
 * loads the attachment first; GetImageInformation, GetThumbnailImage, GetFullImage and
 * ConvertImageEx take no uid and act on what it loaded. StoreAttachment holds the saving steps
 * that the first test writes out inline.
 */
using System;
using System.IO;
using cyviRix.ApplicationServer.Images;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Leadtools;
using Leadtools.Codecs;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Documents
{
    [Collection("Start")]
    public class ImageAttachmentTests
    {
        // A 40 x 20 PNG, red.
        private const string Png40x20 = "iVBORw0KGgoAAAANSUhEUgAAACgAAAAUCAIAAABwJOjsAAAAJElEQVR42mM4ISc3IIhh1OJRi0ctHrV41OJRi0ctHrV45FgMAFLhLK5O4QWwAAAAAElFTkSuQmCC";

        // The image service reads a stored attachment's image (size, pages, format), makes its thumbnail, and rotating
        // it a quarter turn saves the attachment turned: 20 x 40.
        [Fact]
        public void AttachmentImageIsMeasuredThumbnailedAndSavedRotated()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                AttachmentGroup group = new AttachmentGroupFactory(context).CreateObject();
                group.Name = "Scans";
                Attachment attachment = new AttachmentFactory(context).CreateObject();
                attachment.AttachmentGroupUid = group.AttachmentGroupUid;
                byte[] png = Convert.FromBase64String(Png40x20);
                // The recorded size is the decoded byte count, so it matches the raw content.
                attachment.AttachmentContentSize = png.Length;
                RawAttachment raw = new RawAttachmentFactory(context).CreateObject(attachment.AttachmentUid);
                raw.AttachmentContent = png;
                // The attachment is saved before PrmImageUtilities reads it, because that reads
                // through its own DBContext, not this object context.
                context.SaveChanges();
                var database = new DBContext("127.0.0.1", "cyviRix");

                using (var images = new PrmImageUtilities(database))
                {
                    Assert.True(images.GetImageInformationEx(attachment.AttachmentUid));
                    IImageInformation information = images.GetImageInformation();
                    Assert.Equal(40, information.Width);
                    Assert.Equal(20, information.Height);
                    Assert.Equal(1, information.PageCount);
                    Assert.Equal("Scans", information.Name);
                    Assert.NotEmpty(images.GetThumbnailImage(1));

                    // Rotation takes the uid and saves the turned image to the attachment; a 40 x
                    // 20 image turned a quarter becomes 20 x 40.
                    images.RotateImage(attachment.AttachmentUid, RotationOption.Rotate90);
                }

                // A fresh instance reloads from storage, so the sizes below come from the saved
                // attachment, not from the image held by the first instance.
                using (var images = new PrmImageUtilities(database))
                {
                    Assert.True(images.GetImageInformationEx(attachment.AttachmentUid));
                    Assert.Equal(20, images.GetImageInformation().Width);
                    Assert.Equal(40, images.GetImageInformation().Height);
                }
            }
        }

        // Two pages of a stored two-page TIFF: asking for the second gives that page alone (40 x 20 turned, 20 x 40),
        // not the whole document.
        [Fact]
        public void OnePageOfAStoredMultiPageTiffIsThatPageAlone()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var codecs = new RasterCodecs())
            {
                byte[] tiff;
                using (var stream = new MemoryStream())
                using (RasterImage page = codecs.Load(new MemoryStream(Convert.FromBase64String(Png40x20))))
                {
                    // Page 1 is saved at 24 bits per pixel; Overwrite starts the TIFF in the empty
                    // stream.
                    codecs.Save(page, stream, RasterImageFormat.TifLzw, 24, 1, 1, 1, CodecsSavePageMode.Overwrite);
                    // The view is turned before the second save, so page 2 is 20 x 40 while page 1
                    // stays 40 x 20.
                    page.RotateViewPerspective(90);
                    // Append adds the turned page as page 2 of the same stream.
                    codecs.Save(page, stream, RasterImageFormat.TifLzw, 24, 1, 1, 2, CodecsSavePageMode.Append);
                    tiff = stream.ToArray();
                }
                Guid attachmentUid = StoreAttachment(tiff);

                using (var images = new PrmImageUtilities(new DBContext("127.0.0.1", "cyviRix")))
                {
                    Assert.True(images.GetImageInformationEx(attachmentUid));
                    Assert.Equal(2, images.GetImageInformation().PageCount);
                    // PageCount 1 on the loaded bytes shows that GetFullImage(2) returns that page
                    // alone, and the 20 x 40 size tells it apart from page 1.
                    using (RasterImage second = codecs.Load(new MemoryStream(images.GetFullImage(2))))
                    {
                        Assert.Equal(1, second.PageCount);
                        Assert.Equal(20, second.Width);
                        Assert.Equal(40, second.Height);
                    }
                }
            }
        }

        // A vertical flip turns the stored image upside down: a 2 x 2 image, red above blue, comes back blue above red.
        [Fact]
        public void AVerticalFlipTurnsTheImageUpsideDown()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var bitmap = new System.Drawing.Bitmap(2, 2))
            using (var stream = new MemoryStream())
            {
                // Both columns get red in row 0 and blue in row 1, so the top row is red.
                for (int x = 0; x < 2; x++)
                {
                    bitmap.SetPixel(x, 0, System.Drawing.Color.Red);
                    bitmap.SetPixel(x, 1, System.Drawing.Color.Blue);
                }
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                Guid attachmentUid = StoreAttachment(stream.ToArray());

                using (var images = new PrmImageUtilities(new DBContext("127.0.0.1", "cyviRix")))
                {
                    Assert.True(images.GetImageInformationEx(attachmentUid));
                    // Converts the loaded image to a 24-bit colour PNG flipped vertically;
                    // GetFullImage(1) below returns the result.
                    images.ConvertImageEx(0, 0, 24, ImageOutputTypes.Color, ImageFormats.Png, 0, ImageFlip.FlipVertical);
                    using (var flipped = new System.Drawing.Bitmap(new MemoryStream(images.GetFullImage(1))))
                    {
                        // After the flip, the top-left pixel is blue and the bottom-right pixel is
                        // red.
                        Assert.Equal(System.Drawing.Color.Blue.ToArgb(), flipped.GetPixel(0, 0).ToArgb());
                        Assert.Equal(System.Drawing.Color.Red.ToArgb(), flipped.GetPixel(1, 1).ToArgb());
                    }
                }
            }
        }

        /// <summary>
        /// Saves the group, the attachment and the raw content in one object context and returns
        /// the attachment uid for GetImageInformationEx.
        /// </summary>
        private static Guid StoreAttachment(byte[] content)
        {
            var context = new ObjectContext();
            AttachmentGroup group = new AttachmentGroupFactory(context).CreateObject();
            group.Name = "Scans";
            Attachment attachment = new AttachmentFactory(context).CreateObject();
            attachment.AttachmentGroupUid = group.AttachmentGroupUid;
            attachment.AttachmentContentSize = content.Length;
            // The raw record is keyed by the attachment's uid and needs no variable once its
            // content is set.
            new RawAttachmentFactory(context).CreateObject(attachment.AttachmentUid).AttachmentContent = content;
            context.SaveChanges();
            return attachment.AttachmentUid;
        }
    }
}
