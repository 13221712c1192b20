/*
 * Runs as a synchronous task that loads an attachment and its raw content by one uid. Missing
 * records and attachments that already carry a compression uid are refused with a
 * WarningException. Otherwise the content is written back and saved. All the work happens inside
 * one object context that Start opens and disposes, and the returned flag reports whether the
 * saved attachment now has a compression uid.
 */
using System;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.ApplicationServer.Images
{
    public class CompressAttachment : ISyncTask
    {
        #region  interface implemetation

        public bool Secured { get { return false; } }

        /// <summary>
        /// Compress attachment content and save in database if it isn't compressed yet.
        /// Parameters: Attachment Uid.
        /// returns: true - if attachment was compressed
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public object Start(IDBContext dbContext, params object[] parameters)
        {
            // Exactly one argument, the attachment uid, is accepted, and it must be a boxed Guid
            // or the cast below throws InvalidCastException.
            if (parameters.Length != 1)
            {
                throw new ApplicationException("Only a single parameter of AttachmentUid was expected");
            }
            var attachmentUid = (Guid)parameters[0];
            using (var objectContext = dbContext.GetObjectContext("CompressAttachment",  true, null))
            {
                var attachment = objectContext.GetObjectFromTable<Attachment>(attachmentUid);

                if (attachment == null)
                {
                    throw new WarningException("The RawAttachment for " + attachmentUid + " could not be found", attachmentUid);
                }
                var raw = objectContext.GetObjectFromTable<RawAttachment>(attachmentUid);
                if (raw == null)
                {
                    throw new WarningException("The RawAttachment for " + attachment.FileName + " (" + attachmentUid + ") could not be found", attachmentUid);
                }

                // A non-empty CompressionUid marks the content as compressed, so a repeated run
                // for the same uid stops here instead of saving again.
                if (raw.Attachment.CompressionUid != Guid.Empty)
                {
                    throw new WarningException("The Attachment for " + attachment.FileName + " (" + attachmentUid + ") was already compressed", attachmentUid);
                }

                // Assigning the content to itself sends it through the AttachmentContent setter.
                // The value returned below depends only on what that setter and SaveChanges leave
                // in CompressionUid.
                raw.AttachmentContent = raw.AttachmentContent;

                objectContext.SaveChanges();

                return raw.Attachment.CompressionUid != Guid.Empty;
            }
        }
        #endregion
    }
}
