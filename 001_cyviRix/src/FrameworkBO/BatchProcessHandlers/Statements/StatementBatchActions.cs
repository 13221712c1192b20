/*
 * Runs statement batch work. Attachment creation is handed to a batch process service factory,
 * which stages the batch on a thread-pool thread. It is offered both as an awaitable method and as
 * a blocking one, and both share one private implementation. Submission to an electronic payer
 * packs its arguments into a command DTO and executes the command that the statement command
 * factory builds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using BatchProcessServiceFactory = cyviRix.FrameworkBO.BatchProcessHandlers.BatchProcessServiceFactory;
using cyviRix.FrameworkBO.BatchProcessHandlers.Statements.Commands;

namespace FrameworkBO.BatchProcessHandlers.Statements
{
    public class StatementBatchActions : IStatementBatchActions
    {        
        public async Task<ActionResult> CreateAttachments(IDBContext dbContext, Guid batchProcessUid, List<Guid> batchProcessDetailUids, string serverUri)
        {
            await CreateAttachmentsImpl(dbContext, batchProcessUid, batchProcessDetailUids, serverUri);
            // Success is reported whenever staging returns without throwing; an exception from
            // staging propagates out of the await instead.
            return new ActionResult {IsSuccess = true};
        }

        /// <summary>
        /// Synchronous variant of CreateAttachments.
        /// </summary>
        public ActionResult CreateAttachmentsSync(IDBContext dbContext, Guid batchProcessUid, List<Guid> batchProcessDetailUids, string serverUri)
        {
            var task = CreateAttachmentsImpl(dbContext, batchProcessUid, batchProcessDetailUids, serverUri);
            // Blocks the calling thread until staging finishes; a staging exception surfaces here
            // wrapped in an AggregateException.
            task.Wait();
            return new ActionResult { IsSuccess = true };
        }
        /// <summary>
        /// Both attributes apply to SubmitToElectronicPayer; the blank line below does not detach
        /// them.
        /// </summary>
        [SuppressMessage("ReSharper", "StringLiteralTypo")]
        [SuppressMessage("ReSharper", "CommentTypo")]

        public ActionResult SubmitToElectronicPayer(IDBContext dbContext, Guid batchProcessUid, ICollection<Guid> batchProcessDetailUids, Guid partnerHl7PartnerMessageUid, bool includePortalOnlyRequested = false)
        {
            Log4NetBatchProcessLogger.CreateWithLoggingLevel(dbContext, "BatchProcessLogging");
            var dto = new SubmitStatementsToElectronicPayerCommandDto
            {
                BatchProcessUid = batchProcessUid,
                IncludePortalOnlyRequested = includePortalOnlyRequested,
                BatchProcessDetailUids = batchProcessDetailUids,
                PartnerHl7PartnerMessageUid = partnerHl7PartnerMessageUid,
            };
            var factory = new StatementCommandFactory();
            var command = factory.CreateSubmitStatementsToElectronicPayerCommand(dbContext, dto);
            // The command's own ActionResult is returned as is, while the attachment methods
            // always build a success result.
            return command.Execute();
        }

        private async Task CreateAttachmentsImpl(IDBContext dbContext, Guid batchProcessUid, List<Guid> batchProcessDetailUids, string serverUri)
        {
            var factory = new BatchProcessServiceFactory();
            // ConfigureAwait(false) lets this method finish without returning to the caller's
            // synchronization context, so the Wait in CreateAttachmentsSync does not block on a
            // context it holds.
            await Task.Run(() => { factory.StageBatchProcess(dbContext, batchProcessUid, "create attachments", batchProcessDetailUids, serverUri); }).ConfigureAwait(false);
        }
    }
}
