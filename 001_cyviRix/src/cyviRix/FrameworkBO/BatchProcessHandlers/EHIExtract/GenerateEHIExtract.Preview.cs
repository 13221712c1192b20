using System;
using System.Threading;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.EHIExtract
{
    public partial class GenerateEHIExtract
    {
        /// <summary>
        /// Preview is not offered for this batch type, as for the other patient-document batches.
        /// </summary>
        public IBatchProcessPreviewSummaryResult PreviewGenerateSummary(ListBatchProcessType batchProcessType, string parametersAsXml, Guid userUid, CancellationToken ct)
        {
            throw new NotImplementedException("GenerateEHIExtract.PreviewGenerateSummary");
        }
    }
}
