/*
 * Declares server-side batch process control: summary and detail generation, detail progress,
 * running status and running application server, cancel, reset and delete. A preview builds a
 * summary from a type Guid and parameter XML rather than a batch Guid. Most calls take a
 * PRMServerContext, while CanCreateNew and one StageBatchProcess overload take an IDBContext
 * instead.
 */
using System;
using System.Collections.Generic;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.BatchProcessHandlers;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Preview outcome with settable success, cancelled, message and result members.
    /// </summary>
    public interface IBatchProcessPreviewSummaryResult
    {
        bool IsSuccess { get; set; }
        bool IsCancelled { get; set; }
        string Message { get; set; }
        string Result { get; set; }
    }

    public interface IBatchProcessingService
    {
        void GenerateSummary(PRMServerContext serverContext, Guid batchProcessUid, Guid userUid);
        void GenerateDetail(PRMServerContext serverContext, Guid batchProcessUid);
        void DeleteBatchProcess(PRMServerContext serverContext, Guid batchProcessUid, Guid userUid, string workstationName);
        void ResetBatchProcess(PRMServerContext serverContext, Guid batchProcessUid);
        bool CanCreateNew(IDBContext dbContext, Guid batchProcessTypeUid);
        BatchProcessService.BatchProcessServiceRunningStatus GetGenerateDetailPercent(PRMServerContext serverContext, Guid batchProcessUid);
        void Cancel(PRMServerContext serverContext, Guid batchProcessUid);
        BatchProcessService.RunningStatuses GetRunningStatus(PRMServerContext serverContext, Guid batchProcessUid);
        string GetRunningApplicationServer(PRMServerContext serverContext, Guid batchProcessUid);
        BatchProcessService.BatchProcessPreviewSummaryResult PreviewGenerateSummary(PRMServerContext serverContext, Guid batchProcessTypeUid, string parametersAsXml, Guid userUid);
        void StageBatchProcess(PRMServerContext serverContext, Guid batchProcessUid, string stageAction, List<Guid> batchProcessDetailUids);
        /// <summary>
        /// StageBatchProcess overload that takes an IDBContext and a server URI string in place of
        /// the PRMServerContext.
        /// </summary>
        void StageBatchProcess(IDBContext dbContext, Guid batchProcessUid, string stageAction, List<Guid> batchProcessDetailUids, string serverUri);
    }
}
