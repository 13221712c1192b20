/*
 * Declares the per-type hooks of a batch process: summary generation, per-detail generation
 * returning a bool, completion and status steps, and deletion of type-specific data.
 */
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IBatchProcessHandlers
    {
        void GenerateSummaryInfo(BatchProcess batchProcess);

        bool GenerateDetailInfo(BatchProcessDetail batchProcessDetail);

        void CompletedDetailGeneration(BatchProcess batchProcess);

        void SetStatusAfterDetailGeneration(BatchProcess batchProcess);

        void DeleteBatchProcessTypeSpecificData(BatchProcess batchProces);
    }
}
