/*
 * Declares generating one report for a batch process detail and its creation details, returning a
 * bool result.
 */
using cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Interfaces
{
    public interface ICombinedUdsReport
    {
        bool Generate(ObjectContext objectContext, BatchProcessDetail batchProcessDetail, BatchProcessDetailCreationDetails creationDetails);
    }
}
