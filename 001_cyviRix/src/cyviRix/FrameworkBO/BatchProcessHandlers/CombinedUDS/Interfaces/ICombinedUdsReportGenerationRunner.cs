/*
 * Declares running report generation for one batch process detail, returning a bool.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Interfaces
{
    public interface ICombinedUdsReportGenerationRunner
    {
        bool Generate(ObjectContext objectContext, BatchProcessDetail batchProcessDetail);
    }
}
