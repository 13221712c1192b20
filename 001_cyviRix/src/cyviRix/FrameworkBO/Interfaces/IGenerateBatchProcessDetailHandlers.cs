/*
 * Extends IBatchProcessHandlers with generating details for a batch process on behalf of a user.
 * It also builds a preview summary from the process type and its parameters given as XML. Both
 * methods accept a CancellationToken.
 */
using cyviRix.Prm.BusinessObject;
using System;
using System.Threading;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IGenerateBatchProcessDetailHandlers : IBatchProcessHandlers
    {
        void GenerateBatchProcessDetail(BatchProcess batchProcess, Guid userUid, CancellationToken ct);

        // for preview summary need more info (like FEP)
        IBatchProcessPreviewSummaryResult PreviewGenerateSummary(ListBatchProcessType batchProcessType, string parametersAsXml, Guid userUid, CancellationToken ct);
    }
}
