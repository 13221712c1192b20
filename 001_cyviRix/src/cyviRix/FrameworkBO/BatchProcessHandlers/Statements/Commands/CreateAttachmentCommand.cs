/*
 * Turns the statement document stored in a batch detail's XML into an attachment and records its
 * uid on the matching statement row, all in one object context saved once. The checks run in a
 * fixed order: cancellation, then the detail and its statement, then an existing attachment, then
 * the document. Each failure therefore returns its own message, and a rerun after success changes
 * nothing.
 */
using System;
using System.Threading;
using FrameworkBO.BatchProcessHandlers.Statements;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Services.BatchProcessing.Models;
using cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.Statements.Commands
{
    /// <summary>
    /// Staging step "create attachments" for one statement detail: the statement document the detail generated becomes
    /// an attachment, and the statement row points at it. A statement that already has its attachment is left as it is.
    /// </summary>
    public class CreateAttachmentCommand : ICommandReceiverWithRequestDataAndResult<BatchProcessStagingRequest>
    {
        private readonly IDBContext dbContext;
        private readonly CancellationToken ct;

        public CreateAttachmentCommand(IDBContext dbContext, CancellationToken ct)
        {
            this.dbContext = dbContext;
            this.ct = ct;
        }

        public ActionResult Execute(BatchProcessStagingRequest batchProcessStagingRequest)
        {
            // Cancellation is checked only here, before any lookup; once the context is open, the
            // step runs to its end.
            if (ct.IsCancellationRequested)
            {
                return new ActionResult { IsCanceled = true, ResultMessage = "Request Canceled" };
            }
            using (ObjectContext objectContext = dbContext.GetObjectContext("CreateAttachmentCommand", true))
            {
                BatchProcessDetail batchProcessDetail = new BatchProcessDetailFactory(objectContext).FindObject(batchProcessStagingRequest.BatchProcessDetailUid);
                // The statement row is found by the detail's Uid. A missing detail and a missing
                // statement both end in the result below, which leaves IsSuccess unset.
                StatementBatchDetail statementBatchDetail = batchProcessDetail == null ? null : new StatementBatchDetailFactory(objectContext).FindObject(batchProcessDetail.Uid);
                if (statementBatchDetail == null)
                {
                    return new ActionResult { ResultMessage = "Unable to find the statement of BatchProcessDetail " + batchProcessStagingRequest.BatchProcessDetailUid };
                }
                // A non-empty AttachmentUid means an earlier run succeeded. Reporting success here
                // keeps a rerun from adding a second attachment.
                if (statementBatchDetail.AttachmentUid != Guid.Empty)
                {
                    return new ActionResult { IsSuccess = true, ResultMessage = "Attachment already created." };
                }
                // Malformed DetailXml makes XmlSerializer throw, and the exception leaves the
                // method with nothing saved.
                StatementBatchProcessDocument document = string.IsNullOrEmpty(batchProcessDetail.DetailXml) ? null : batchProcessDetail.DetailXml.FromXmlString<StatementBatchProcessDocument>();
                if (document == null || document.DocumentAsBase64() == null)
                {
                    return new ActionResult { ResultMessage = "No statement document was generated for BatchProcessDetail " + batchProcessDetail.BatchProcessDetailUid };
                }
                statementBatchDetail.AttachmentUid = new StatementAttachmentCreator().CreateAttachmentForDocument(objectContext, document);
                // One SaveChanges stores the statement's new AttachmentUid together with whatever
                // CreateAttachmentForDocument added to this context.
                objectContext.SaveChanges();
                return new ActionResult { IsSuccess = true };
            }
        }
    }
}
