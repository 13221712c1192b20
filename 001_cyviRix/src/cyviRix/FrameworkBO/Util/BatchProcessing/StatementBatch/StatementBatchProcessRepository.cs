/*
 * Each lookup runs on the ObjectContext the caller passes and builds a fresh factory on it, so the
 * objects it finds belong to that context, and the completion save commits through it. Guid.Empty
 * makes both finders return null without a query.
 */
using System;
using System.Linq;
using cyviRix.FrameworkBO.Repositories.Statements;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch
{
    /// <summary>
    /// Look-ups of the statement batch handler: the statement behind a batch detail, the detail, and the batch's completion.
    /// </summary>
    public class StatementBatchProcessRepository
    {
        private readonly ElectronicStatementRepository electronicStatementRepository;

        public StatementBatchProcessRepository(ElectronicStatementRepository electronicStatementRepository)
        {
            this.electronicStatementRepository = electronicStatementRepository;
        }

        public StatementBatchDetail FindStatementBatchDetail(ObjectContext objectContext, Guid statementBatchDetailUid)
        {
            // Statement batch details are looked up by the same Uid as their batch process detail,
            // as the completion check does for each selected detail.
            return statementBatchDetailUid == Guid.Empty ? null : new StatementBatchDetailFactory(objectContext).FindObject(statementBatchDetailUid);
        }

        public BatchProcessDetail FindBatchProcessDetail(ObjectContext objectContext, Guid batchProcessDetailUid)
        {
            return batchProcessDetailUid == Guid.Empty ? null : new BatchProcessDetailFactory(objectContext).FindObject(batchProcessDetailUid);
        }

        /// <summary>
        /// Once every selected detail of the detail's batch has its statement attached, the batch is Completed (saved).
        /// True when the status changed.
        /// </summary>
        public bool UpdateBatchProcessCompletionStatusIfNeeded(ObjectContext objectContext, Guid batchProcessDetailUid)
        {
            BatchProcessDetail batchProcessDetail = FindBatchProcessDetail(objectContext, batchProcessDetailUid);
            BatchProcess batchProcess = batchProcessDetail == null ? null : batchProcessDetail.BatchProcess;
            // A missing detail, a detail with no batch, or a batch that is already Completed
            // returns false without saving.
            if (batchProcess == null || batchProcess.Status == BatchProcess.Statuss.Completed)
            {
                return false;
            }
            // Details not marked Selected are ignored. A batch with no selected details counts as
            // fully attached and is therefore completed.
            bool allAttached = new BatchProcessDetailFactory(objectContext).Find("BatchProcessUid = {0}", batchProcess.BatchProcessUid)
                .Where(d => d.Selected)
                .All(d => { var statement = FindStatementBatchDetail(objectContext, d.Uid); return statement != null && statement.AttachmentUid != Guid.Empty; });
            if (!allAttached)
            {
                return false;
            }
            // The status is set only after every check passes and is saved at once, so callers
            // need not save it themselves.
            batchProcess.Status = BatchProcess.Statuss.Completed;
            objectContext.SaveChanges();
            return true;
        }
    }
}
