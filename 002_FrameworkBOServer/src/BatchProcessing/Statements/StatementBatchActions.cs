/*
 * Carries out statement batch actions. It stages attachment creation through the batch processing
 * service, submits selected details through a command built by StatementCommandFactory, and
 * records which details of a batch are selected. Attachment and submit work use
 * appServerDbContext.DBContext, while the selection update runs on the ObjectContext the caller
 * passes in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Neo.Core;
using Neo.Database;
using Neo.Framework;
using AppService.Core.Models.BatchProcess;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.BatchProcessHandlers.Statements.Commands;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.BatchProcessLogging;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;

namespace FrameworkBO.Server.BatchProcessing.Statements
{
    public class StatementBatchActions : IStatementBatchActions
    {
        private readonly IBatchProcessingService batchProcessingService;
        private readonly IAppServerDbContext appServerDbContext;

        public StatementBatchActions(IAppServerDbContext appServerDbContext, IBatchProcessingService batchProcessingService)
        {
            this.batchProcessingService = batchProcessingService;          
            this.appServerDbContext = appServerDbContext;
        }

        /// <summary>
        /// Returns success once staging finishes. Any exception from StageBatchProcess surfaces
        /// through the await rather than as a failed result.
        /// </summary>
        public async Task<ActionResult> CreateAttachments(Guid batchProcessUid, List<Guid> batchProcessDetailUids, string serverUri)
        {
            await this.CreateAttachmentsImpl(this.appServerDbContext.DBContext, batchProcessUid, batchProcessDetailUids, serverUri);

            return new ActionResult() { IsSuccess = true};
        }

        public ActionResult CreateAttachmentsSync(Guid batchProcessUid, List<Guid> batchProcessDetailUids, string serverUri)
        {
            // Blocks the calling thread until staging ends, and a failure arrives wrapped in an
            // AggregateException from Wait.
            this.CreateAttachmentsImpl(this.appServerDbContext.DBContext, batchProcessUid, batchProcessDetailUids, serverUri).Wait();

            return new ActionResult() { IsSuccess = true };
        }

        /// <summary>
        /// Packs the arguments into a command DTO and returns whatever the created command's
        /// Execute reports. Both portal-only flags default to false.
        /// </summary>
        public ActionResult SubmitToElectronicPayer(Guid batchProcessUid, ICollection<Guid> batchProcessDetailUids, Guid partnerHl7PartnerMessageUid, bool includePortalOnlyRequested = false, bool overideIncludePortalOnlyInSubmit = false)
        {
            Log4NetBatchProcessLogger.CreateWithLoggingLevel(this.appServerDbContext.DBContext, "BatchProcessLogging");
            var submitDto = new SubmitStatementsToElectronicPayerCommandDto()
            {
                BatchProcessUid = batchProcessUid,
                IncludePortalOnlyRequested = includePortalOnlyRequested,
                OverideIncludePortalOnlyInSubmit = overideIncludePortalOnlyInSubmit,
                BatchProcessDetailUids = batchProcessDetailUids,
                PartnerHl7PartnerMessageUid = partnerHl7PartnerMessageUid
            };
            var factory = new StatementCommandFactory();
            var command = factory.CreateSubmitStatementsToElectronicPayerCommand(this.appServerDbContext.DBContext, submitDto);
            var result = command.Execute();
            return result;
        }

        public void SetSelectedBatchProcessDetail(ObjectContext objectContext, SelectedBatchDetailsDto selectedBatchDetails)
        {
            // An invalid selection returns without touching the stored selections.
            if (!selectedBatchDetails.IsValid)
            {
                return;
            }
            bool bClearAllSelected = false;
            // Uids are sent as one ';'-separated string, so two uids a and b give a;b with a count
            // of 2. An empty list gives an empty string, which turns the call into a clear-all
            // with a count of 0.
            string strBatchProcessDetailUids = String.Join(";", selectedBatchDetails.BatchProcessDetailUids);
            int selectedCount = 0;
            if(String.IsNullOrEmpty(strBatchProcessDetailUids))
            {
                bClearAllSelected = true;
            }
            else
            {
                selectedCount = selectedBatchDetails.BatchProcessDetailUids.Count();
            }
            BatchProcessLogger.Current.Info(
                    "BatchProcessStatementRepository: SetSelectedBatchProcessDetail BatchProcessUid {0} clearAll {1} count {2} batchProcessDetailUids {3}",
                    selectedBatchDetails.BatchProcessUid, 
                    bClearAllSelected,
                    selectedCount,
                    strBatchProcessDetailUids);
            // The procedure gets the batch uid, the joined uids and the clear-all flag, with 300
            // as the timeout argument.
            objectContext.ExecuteNonQuery("BatchProcessDetailSetSelected", new List<System.Data.IDataParameter>(
                                                new System.Data.IDataParameter[]{
                                                    new DbDataParameter("batchProcessUid", selectedBatchDetails.BatchProcessUid),
                                                    new DbDataParameter("batchProcessDetailUids", strBatchProcessDetailUids),
                                                    new DbDataParameter("clearAllSelected", bClearAllSelected)
                                                }), 300);
        }

        /// <summary>
        /// Task.Run moves the synchronous StageBatchProcess call off the caller's thread, using the
        /// create attachments label.
        /// </summary>
        private async Task CreateAttachmentsImpl(IDBContext dbContext, Guid batchProcessUid, List<Guid> batchProcessDetailUids, string serverUri)
        {
            await Task.Run(() => this.batchProcessingService.StageBatchProcess(dbContext, batchProcessUid, "create attachments", batchProcessDetailUids, serverUri));
        }
    }
}
