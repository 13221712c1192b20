using System;
using System.Threading;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Context;
using cyviRix.Framework.Reporting;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.BatchProcessLogging;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.BatchProcessHandlers.PatientPayments
{
    /// <summary>
    /// Handler that auto-allocates staged deposits; only detail processing and status changes do
    /// work, the other steps are empty.
    /// </summary>
    internal class ApplyPatientPayments : IGenerateBatchProcessDetailHandlers
    {
        public void GenerateBatchProcessDetail(BatchProcess batchProcess, Guid userUid, CancellationToken ct)
        {}

        /// <summary>
        /// Allocate a deposit that was staged in the batch process
        /// </summary>
        /// <param name="batchProcessDetail">Holds the UID of the deposit to allocate</param>
        /// <returns></returns>
        public bool GenerateDetailInfo(BatchProcessDetail batchProcessDetail)
        {
            return AllocatePtPayment(batchProcessDetail);
        }

        public void UploadBatchProcessDetail(BatchProcessDetail bpd)
        {}

        public void UploadBatchProcess(BatchProcess bp)
        {}

        public void GenerateSummaryInfo(BatchProcess batchProcess)
        {}

        public void CompletedDetailGeneration(BatchProcess batchProcess)
        {
            // The batch is reloaded in a sibling context so only the status change is saved, not
            // other pending edits on the caller's context.
            using (ObjectContext context = batchProcess.Context.CreateSiblingContext())
            {
                var factory = new BatchProcessFactory(context);
                var bp = factory.FindObject(batchProcess.BatchProcessUid);

                bp.Status = BatchProcessBase.Statuss.Completed;
                context.SaveChanges();
            }
        }

        public void DeleteBatchProcessTypeSpecificData(BatchProcess batchProcess)
        {}

        /// <summary>
        /// Sets the status on the passed object only; saving is left to the caller.
        /// </summary>
        public void SetStatusAfterDetailGeneration(BatchProcess batchProcess)
        {
            batchProcess.Status = BatchProcessBase.Statuss.WaitingForUpload;
        }

        public IBatchProcessPreviewSummaryResult PreviewGenerateSummary(ListBatchProcessType batchProcessType, string parametersAsXml, Guid userUid,
                                                                 CancellationToken ct)
        {
            throw new NotImplementedException("ApplyPatientPayments.PreviewGenerateSummary");
        }

        /// <summary>
        /// Under servers context will Allocate the deposit and set the detail xml.
        /// We need to test the results of the Auto Allocate because this is not an exception
        /// </summary>
        /// <param name="bpd"></param>
        /// <returns>
        /// False if the autoallocate failed
        /// True if the auto allocate succeeded
        /// </returns>
        protected bool AllocatePtPayment(BatchProcessDetail bpd)
        {
            bool successfulAutoAllocation = false;

            // Use a seperate context so the auto allocate code doesn't contaminate the batchprocess and details contexts
            using (ObjectContext context = bpd.Context.CreateSiblingContext())
            {
                var factory = new DepositFactory(context);
                var deposit = factory.FindObject(bpd.Uid);
                // A false result is a normal outcome, not an exception; the deposit is assumed to
                // exist.
                successfulAutoAllocation = deposit.AutoAllocate(false, null,null);
                // Allocation changes are saved only on success, so a failed attempt leaves nothing
                // half-allocated.
                if (successfulAutoAllocation)
                {
                    context.SaveChanges();
                }

                // This is used by the UI to show the completion results of the auto allocate
                //  But technically it is used to indicate the detail has finished the processing stage.
                // This will be used by ProcessBatchProcess to unlock the BP when both deposits 
                // have finsished processing regardless of the autoallocate success.
                // Be careful if you need to change the below text!
                bpd.DetailXml = @"<Completed></Completed>";
            }

            return successfulAutoAllocation;
        }
    }
}
