using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using cyviRix.Framework.Context;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.BatchProcessing.Models;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using cyviRix.Prm.BusinessObject;
using Framework.Activation;
using Neo.Core;

namespace cyviRix.FrameworkBO.BatchProcessHandlers
{
    /// <summary>
    /// Runs the steps of one batch process on this server through the handler its type names (ListBatchProcessType.ProcessAQN):
    /// the summary (the handler creates the details), the details one by one, staging, reset, delete and preview.
    /// One instance serves one batch process uid (BatchProcessServiceFactory keeps them); its token cancels the run.
    /// </summary>
    public class BatchProcessService
    {
        public enum RunningStatuses { None = 0, Idle = 1, GeneratingSummary = 2, GeneratingDetail = 3, Staging = 4, Resetting = 5, Deleting = 6, Previewing = 7 }

        /// <summary>The progress a client polls; crosses to other servers through the sync task manager.</summary>
        [Serializable]
        public class BatchProcessServiceRunningStatus
        {
            public RunningStatuses Status { get; set; }
            public int Percent { get; set; }
            public bool IsCancellationRequested { get; set; }
        }

        [Serializable]
        public class BatchProcessPreviewSummaryResult : IBatchProcessPreviewSummaryResult
        {
            public bool IsSuccess { get; set; }
            public bool IsCancelled { get; set; }
            public string Message { get; set; }
            public string Result { get; set; }
        }

        private int total;
        private int done;

        public CancellationTokenSource CancellationTokenSource { get; } = new CancellationTokenSource();
        public RunningStatuses RunningStatus { get; private set; } = RunningStatuses.Idle;

        /// <summary>Share of the current run's details (or staged details) handled so far, 0-100.</summary>
        public int GetGenerateDetailPercent(Guid batchProcessUid)
        {
            return total == 0 ? 0 : done * 100 / total;
        }

        /// <summary>
        /// The handler creates the batch's details from its parameters, sets the status and writes the summary; the batch is saved.
        /// A batch marked AutoStartDetail goes on to its details. On a failure the batch keeps the error and the exception is rethrown.
        /// </summary>
        public Task GenerateSummary(PRMServerContext serverContext, Guid batchProcessUid, Guid userUid)
        {
            bool autoStart;
            using (ObjectContext objectContext = serverContext.PrmDatabase.GetObjectContext("BatchProcessService.GenerateSummary", true))
            {
                BatchProcess batchProcess = Load(objectContext, batchProcessUid);
                Run(RunningStatuses.GeneratingSummary, batchProcess, () =>
                {
                    IBatchProcessHandlers handler = CreateHandler(objectContext, batchProcess.BatchProcessTypeUid);
                    var generator = handler as IGenerateBatchProcessDetailHandlers;
                    if (generator != null)
                    {
                        generator.GenerateBatchProcessDetail(batchProcess, userUid, CancellationTokenSource.Token);
                    }
                    handler.SetStatusAfterDetailGeneration(batchProcess);
                    handler.GenerateSummaryInfo(batchProcess);
                });
                autoStart = batchProcess.AutoStartDetail && !CancellationTokenSource.IsCancellationRequested;
            }
            if (autoStart)
            {
                GenerateDetail(serverContext, batchProcessUid);
            }
            return Task.FromResult(0);
        }

        /// <summary>
        /// Hands each selected detail that has no result yet to the handler (its answer is that detail's outcome), saving after
        /// each, until all are done or the run is cancelled; then the handler completes the batch. Returns true: the run ends
        /// within this call.
        /// </summary>
        public bool GenerateDetail(PRMServerContext serverContext, Guid batchProcessUid)
        {
            using (ObjectContext objectContext = serverContext.PrmDatabase.GetObjectContext("BatchProcessService.GenerateDetail", true))
            {
                BatchProcess batchProcess = Load(objectContext, batchProcessUid);
                Run(RunningStatuses.GeneratingDetail, batchProcess, () =>
                {
                    IBatchProcessHandlers handler = CreateHandler(objectContext, batchProcess.BatchProcessTypeUid);
                    List<BatchProcessDetail> details = new BatchProcessDetailFactory(objectContext).Find("BatchProcessUid = {0}", batchProcessUid)
                        .Where(d => d.Selected && d.DetailXml == null).ToList();
                    total = details.Count;
                    foreach (BatchProcessDetail detail in details)
                    {
                        if (CancellationTokenSource.IsCancellationRequested)
                        {
                            BatchProcessLogger.Current.Warn("BatchProcess {0} cancelled after {1} of {2} details", batchProcessUid, done, total);
                            return;
                        }
                        if (!handler.GenerateDetailInfo(detail))
                        {
                            BatchProcessLogger.Current.Warn("BatchProcess {0} detail {1} did not succeed", batchProcessUid, detail.BatchProcessDetailUid);
                        }
                        objectContext.SaveChanges();
                        done++;
                    }
                    handler.CompletedDetailGeneration(batchProcess);
                });
            }
            return true;
        }

        /// <summary>Runs the stage action of a staging handler on each listed detail, then lets the handler set the statuses.</summary>
        public bool StageByBatchProcessDetail(IDBContext dbContext, Guid batchProcessUid, string stageAction, List<Guid> batchProcessDetailUids, string serverUri)
        {
            using (ObjectContext objectContext = dbContext.GetObjectContext("BatchProcessService.StageByBatchProcessDetail", true))
            {
                BatchProcess batchProcess = Load(objectContext, batchProcessUid);
                Run(RunningStatuses.Staging, batchProcess, () =>
                {
                    var handler = CreateHandler(objectContext, batchProcess.BatchProcessTypeUid) as IGenerateBatchProcessDetailStagingHandler;
                    if (handler == null)
                    {
                        throw new InvalidOperationException("BatchProcess " + batchProcessUid + " - its type has no staging actions.");
                    }
                    Mark(batchProcess, bp => bp.RunApplicationServer = serverUri);
                    total = batchProcessDetailUids.Count;
                    foreach (Guid detailUid in batchProcessDetailUids)
                    {
                        if (CancellationTokenSource.IsCancellationRequested)
                        {
                            break;
                        }
                        var request = new BatchProcessStagingRequest { BatchProcessUid = batchProcessUid, BatchProcessDetailUid = detailUid, Action = stageAction };
                        ActionResult result = handler.StagingBatchProcessDetail(dbContext, request, CancellationTokenSource.Token);
                        if (result != null && !result.IsSuccess)
                        {
                            BatchProcessLogger.Current.Warn("BatchProcess {0} stage {1} detail {2}: {3}", batchProcessUid, stageAction, detailUid, result.ResultMessage);
                        }
                        done++;
                    }
                    handler.SetStatusAfterStaging(batchProcess, stageAction, batchProcessDetailUids);
                });
            }
            return true;
        }

        /// <summary>Clears the details' results and selects them again; the batch goes back to the status after its summary.</summary>
        public void ResetBatchProcess(PRMServerContext serverContext, Guid batchProcessUid)
        {
            using (ObjectContext objectContext = serverContext.PrmDatabase.GetObjectContext("BatchProcessService.ResetBatchProcess", true))
            {
                BatchProcess batchProcess = Load(objectContext, batchProcessUid);
                Run(RunningStatuses.Resetting, batchProcess, () =>
                {
                    IBatchProcessHandlers handler = CreateHandler(objectContext, batchProcess.BatchProcessTypeUid);
                    foreach (BatchProcessDetail detail in new BatchProcessDetailFactory(objectContext).Find("BatchProcessUid = {0}", batchProcessUid))
                    {
                        detail.DetailXml = null;
                        detail.IntermediateXml = null;
                        detail.Error = null;
                        detail.Selected = true;
                    }
                    handler.SetStatusAfterDetailGeneration(batchProcess);
                    handler.GenerateSummaryInfo(batchProcess);
                });
            }
        }

        /// <summary>Removes what the batch's type keeps for it, its details and the batch.</summary>
        public void DeleteBatchProcess(PRMServerContext serverContext, Guid batchProcessUid, Guid userUid = default(Guid), string workstationName = null)
        {
            using (ObjectContext objectContext = serverContext.PrmDatabase.GetObjectContext("BatchProcessService.DeleteBatchProcess", true))
            {
                BatchProcess batchProcess = Load(objectContext, batchProcessUid);
                RunningStatus = RunningStatuses.Deleting;
                try
                {
                    BatchProcessLogger.Current.Warn("Delete BatchProcess {0} Name {1} userUid {2} workstation {3}", batchProcessUid, batchProcess.Name, userUid, workstationName);
                    CreateHandler(objectContext, batchProcess.BatchProcessTypeUid).DeleteBatchProcessTypeSpecificData(batchProcess);
                    foreach (BatchProcessDetail detail in new BatchProcessDetailFactory(objectContext).Find("BatchProcessUid = {0}", batchProcessUid).ToList())
                    {
                        detail.Delete();
                    }
                    batchProcess.Delete();
                    objectContext.SaveChanges();
                }
                finally
                {
                    RunningStatus = RunningStatuses.Idle;
                }
            }
        }

        /// <summary>The handler computes a summary from the parameters alone; no batch is created.</summary>
        public BatchProcessPreviewSummaryResult PreviewGenerateSummary(PRMServerContext serverContext, Guid batchProcessTypeUid, string parametersAsXml, Guid userUid)
        {
            using (ObjectContext objectContext = serverContext.PrmDatabase.GetObjectContext("BatchProcessService.PreviewGenerateSummary"))
            {
                ListBatchProcessType batchProcessType = objectContext.GetObjectFromTable<ListBatchProcessType>(batchProcessTypeUid);
                var handler = CreateHandler(objectContext, batchProcessTypeUid) as IGenerateBatchProcessDetailHandlers;
                if (handler == null)
                {
                    throw new InvalidOperationException("BatchProcess type " + batchProcessTypeUid + " has no preview.");
                }
                RunningStatus = RunningStatuses.Previewing;
                try
                {
                    IBatchProcessPreviewSummaryResult result = handler.PreviewGenerateSummary(batchProcessType, parametersAsXml, userUid, CancellationTokenSource.Token);
                    return result as BatchProcessPreviewSummaryResult ?? new BatchProcessPreviewSummaryResult { IsSuccess = result.IsSuccess, IsCancelled = result.IsCancelled, Message = result.Message, Result = result.Result };
                }
                finally
                {
                    RunningStatus = RunningStatuses.Idle;
                }
            }
        }

        /// <summary>
        /// Runs one step (it makes the type's handler) with the batch marked as running on this server, then saves what the step changed in the batch's
        /// context and clears the mark; when the step throws, the batch keeps the error message (the exception goes on).
        /// </summary>
        private void Run(RunningStatuses status, BatchProcess batchProcess, Action step)
        {
            RunningStatus = status;
            total = 0;
            done = 0;
            string localServer = new BatchProcessServerUtil().GetLocalServerUri();
            try
            {
                Mark(batchProcess, bp => { bp.RunApplicationServer = string.IsNullOrEmpty(bp.RunApplicationServer) ? localServer : bp.RunApplicationServer; bp.Error = null; });
                step();
                batchProcess.Context.SaveChanges();
                Mark(batchProcess, bp => bp.RunApplicationServer = null);
            }
            catch (Exception e)
            {
                BatchProcessLogger.Current.Error("BatchProcess " + batchProcess.BatchProcessUid + " " + status, e);
                Mark(batchProcess, bp => { bp.Error = e.Message; bp.RunApplicationServer = null; });
                throw;
            }
            finally
            {
                RunningStatus = RunningStatuses.Idle;
            }
        }

        /// <summary>
        /// Changes the batch's run columns as stored now (through a sibling context, so what a handler saved of the batch
        /// in its own context stays), and the same in the batch object without making its row pending.
        /// </summary>
        private static void Mark(BatchProcess batchProcess, Action<BatchProcess> change)
        {
            using (ObjectContext sibling = batchProcess.Context.CreateSiblingContext())
            {
                BatchProcess stored = sibling.GetObjectFromTable<BatchProcess>(batchProcess.BatchProcessUid);
                if (stored != null)
                {
                    change(stored);
                    sibling.SaveChanges();
                }
            }
            bool unchanged = batchProcess.Row.RowState == DataRowState.Unchanged;
            change(batchProcess);
            if (unchanged)
            {
                batchProcess.Row.AcceptChanges();
            }
        }

        private static BatchProcess Load(ObjectContext objectContext, Guid batchProcessUid)
        {
            BatchProcess batchProcess = objectContext.GetObjectFromTable<BatchProcess>(batchProcessUid);
            if (batchProcess == null)
            {
                throw new BatchProcessException("BatchProcess " + batchProcessUid + " not found.");
            }
            return batchProcess;
        }

        /// <summary>The handler named by the type's ProcessAQN.</summary>
        private static IBatchProcessHandlers CreateHandler(ObjectContext objectContext, Guid batchProcessTypeUid)
        {
            ListBatchProcessType batchProcessType = objectContext.GetObjectFromTable<ListBatchProcessType>(batchProcessTypeUid);
            if (batchProcessType == null || string.IsNullOrEmpty(batchProcessType.ProcessAQN))
            {
                throw new BatchProcessException("BatchProcess type " + batchProcessTypeUid + " has no handler.");
            }
            return TypeResolver.CreateInstance<IBatchProcessHandlers>(batchProcessType.ProcessAQN);
        }
    }
}
