/*
 * Registers an attachment for document linking. CreateAttachmentAndSend builds an Attachment from
 * file details and a byte array, then hands it to SendAttachment. SendAttachment first tries to
 * store a JPEG thumbnail of the content on the attachment, then creates an UnlinkedDocument that
 * points at it under the given folder type. Both objects are only created in the caller's
 * ObjectContext, and nothing here calls SaveChanges.
 */
using cyviRix.Prm.BusinessObject;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Neo.Core;

namespace FrameworkBO.Util.DocumentLinking {
    public class SendAttachmentToDocumentLinking {

        /// <summary>
        /// Returns the uid of the new UnlinkedDocument. RawAttachment content must not be null, or
        /// the thumbnail step throws ArgumentNullException after that object has already been
        /// created in the context.
        /// </summary>
        public Guid SendAttachment(ObjectContext objectContext, Attachment attachment, Guid folderType) {

            if (attachment == null)
                throw new ArgumentNullException("attachment");

            //need to make a copy of the attachment and store it in the unlinked document table
            UnlinkedDocumentFactory unlinkedDocumentFactory = new UnlinkedDocumentFactory(objectContext);
            UnlinkedDocument unlinkedDocument = unlinkedDocumentFactory.CreateObject();

            // Thumbnail fields are written onto the attachment itself, not onto the unlinked
            // document.
            CreateThumbnailForDocumentLinking(attachment, attachment.RawAttachment.AttachmentContent);

            unlinkedDocument.AttachmentUid = attachment.AttachmentUid;
            unlinkedDocument.DocumentLinkingFolderTypeUid = folderType;
            unlinkedDocument.LastModifiedDate = DateTime.Now;

            return unlinkedDocument.UnlinkedDocumentUid;
        }

        /// <summary>
        /// Name, extension, directory and creation time come from fileInfo, but the stored bytes
        /// come from content. The extension is also used as the content type, so report.png gives
        /// '.png' for both.
        /// </summary>
        public Guid CreateAttachmentAndSend(ObjectContext objectContext, Guid folderType, FileInfo fileInfo, byte[] content) {
            AttachmentFactory factory = new AttachmentFactory(objectContext);
            Attachment attachment = factory.CreateObject();
            attachment.FileName = fileInfo.Name;
            attachment.FileExtension = fileInfo.Extension;
            attachment.FileDate = fileInfo.CreationTime;
            attachment.FilePath = fileInfo.DirectoryName;
            attachment.AttachmentContentType = fileInfo.Extension;
            attachment.AttachmentContentSize = content.Length;
            attachment.Received = true;
            attachment.RawAttachment.AttachmentContent = content;

            return this.SendAttachment(objectContext, attachment, folderType);
        }

        //generates a thumbnail of the 1st page of an attachment
        private void CreateThumbnailForDocumentLinking(Attachment attachment, byte[] buffer) {

            if (buffer == null)
                throw new ArgumentNullException("buffer");

            using (MemoryStream stream = new MemoryStream(buffer)) {
                try {
                    // Bitmap only decodes formats GDI+ can read. For anything else, such as a PDF,
                    // the constructor throws, the empty catch absorbs it, and the thumbnail fields
                    // keep whatever they held before.
                    using (Image img = new Bitmap(stream)) {
                        using (Image thumbnail = cyviRix.Framework.Util.ThumbnailGenerator.CreateThumbnail(img)) {
                            using (var resultStream = new System.IO.MemoryStream()) {
                                thumbnail.Save(resultStream, ImageFormat.Jpeg);
                                // ToArray copies the written JPEG bytes, so the array stays usable
                                // after resultStream is disposed.
                                attachment.ThumbnailAttachmentContent = resultStream.ToArray();
                                attachment.ThumbnailAttachmentContentType = ".jpeg";
                            }
                        }
                    }
                } catch { }//ignore
            }//using
        }
    }
}
