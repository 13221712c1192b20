/*
 * Adds a staging step to batch-detail generation. StagingBatchProcessDetail runs against an
 * IDBContext from a BatchProcessStagingRequest and returns an ActionResult. SetStatusAfterStaging
 * then updates a batch process for a stage action and a collection of detail Guids.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Services.BatchProcessing.Models;
using cyviRix.Prm.BusinessObject;
using System;
using System.Collections.Generic;
using System.Threading;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IGenerateBatchProcessDetailStagingHandler : IGenerateBatchProcessDetailHandlers
    {
        ActionResult StagingBatchProcessDetail(IDBContext dbContext, BatchProcessStagingRequest batchProcessStagingRequest, CancellationToken ct);

        void SetStatusAfterStaging(BatchProcess batchProcess, string stageAction, ICollection<Guid> batchProcessDetailUids);
    }
}
