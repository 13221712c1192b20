/*
 * Rotates every page of a stored PDF attachment with iTextSharp and writes the rotated bytes back
 * into the same attachment. RotateDocument opens a fresh object context and loads the attachment,
 * reading it from the file system when it is only linked there. It then adds the requested angle
 * to each page's Rotate entry and commits. The attachment loading follows the same rules as the
 * image utility class.
 */
using System;
using System.IO;
using Neo.Core;
using cyviRix.Framework.Interfaces;
using iTextSharp.text.pdf;
using ApplicationServer.Interfaces;
using BusinessObject = cyviRix.Prm.BusinessObject;

namespace cyviRix.ApplicationServer.Images
{
    public class PrmPDF : IDisposable
    {
        protected ObjectContext objectContext;
        protected Guid attachmentUid;
        protected BusinessObject.Attachment attachment;
        protected BusinessObject.RawAttachment rawAttachment;
        protected BusinessObject.AttachmentGroup attachmentGroup;
        /// <summary>
        /// set to true if the attachment points to a file system based attachment
        /// </summary>
        protected bool linkedAttachment;

        /// <summary>
        /// Any context left from an earlier call is disposed before a new one is opened, so each
        /// call works on freshly loaded records. It returns true on success; failures surface as
        /// exceptions.
        /// </summary>
        public bool RotateDocument(IDBContext dbContext, Guid attachmentUid, RotationOption rotationOption)
        {
            if (objectContext != null)
                objectContext.Dispose();

            objectContext = dbContext.GetObjectContext("PrmPDF.RotateDocument");
            this.attachmentUid = attachmentUid;
            this.LoadAttachment();

            using (MemoryStream sourceData = new MemoryStream(rawAttachment.AttachmentContent))
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (PdfReader reader = new PdfReader(rawAttachment.AttachmentContent))
                    {
                        using (PdfStamper stamper = new PdfStamper(reader, memoryStream))
                        {
                            // Loops over zero-based indexes, while GetPageN takes one-based page
                            // numbers, so page pageNum + 1 is read.
                            for (int pageNum = 0; pageNum < reader.NumberOfPages; pageNum++)
                            {
                                PdfDictionary pageDictionary = reader.GetPageN(pageNum + 1);
                                int rotation = (int)rotationOption;
                                PdfNumber rotate = pageDictionary.GetAsNumber(PdfName.Rotate);
                                if (rotate != null)
                                {
                                    // The requested angle is added to any existing Rotate value
                                    // and wrapped at 360. Example: an existing 270 plus 180 gives
                                    // 450, stored as 90. A page without a Rotate entry gets the
                                    // requested angle as is.
                                    rotation += rotate.IntValue;
                                    rotation %= 360;
                                }

                                pageDictionary.Put(PdfName.Rotate, new PdfNumber(rotation));
                            }
                            // Closing the stamper writes out the finished PDF. Only after that
                            // does the memory stream hold the complete document to store.
                            stamper.Close();
                            rawAttachment.AttachmentContent = memoryStream.ToArray();
                        }
                    }
                }
            }
            this.objectContext.SaveChanges();
            return true;
        }

        /// <summary>
        /// Protected method that loads the attachment
        /// </summary>
        protected void LoadAttachment()
        {
            // get raw attachment object    
            this.rawAttachment = new BusinessObject.RawAttachmentFactory(objectContext).FindObject(this.attachmentUid);
            // check if rawattachment was valid
            if (rawAttachment == null)
                throw new ApplicationException("The raw attachment record for " + attachmentUid.ToString() + " could not be loaded");
            this.attachment = new BusinessObject.AttachmentFactory(objectContext).FindObject(attachmentUid);

            // Image was stored outside database do a foreground load.  If demand is high, this could be improved by running another thread
            if ((!this.attachment.AttachmentContentSizeNull.HasValue || this.attachment.AttachmentContentSize == 0)
                && !String.IsNullOrEmpty(this.attachment.FilePath))
            {
                this.linkedAttachment = true;
                using (FileStream stream = new FileStream(this.attachment.FilePath, FileMode.Open, FileAccess.Read))
                {
                    this.attachment.AttachmentContentSize = (int)stream.Length;
                    this.rawAttachment.AttachmentContent = new byte[stream.Length];
                    stream.Read(this.rawAttachment.AttachmentContent, 0, (int)stream.Length);
                    stream.Close();
                }
            }
            else
                this.linkedAttachment = false;
            this.attachmentGroup = this.attachment.AttachmentGroup;

        }

        public void Dispose()
        {
            if (this.objectContext != null)
                this.objectContext.Dispose();
        }
    }
}
