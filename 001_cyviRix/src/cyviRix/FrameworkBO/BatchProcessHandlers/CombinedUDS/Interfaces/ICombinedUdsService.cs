/*
 * Declares three lookups keyed by a batch process uid in an object context: a detail view, the UDS
 * reporting data and a parameter resource string.
 */
using AppService.Core.Models.CombinedUDS;
using AppService.Core.Models.BatchProcess;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Interfaces
{
    public interface ICombinedUdsService
    {
        ViewBatchProcessCombinedUdsDto GetDetails(ObjectContext objectContext, Guid batchProcessUid);
        UdsHealthCenterReportingData GetReportingData(ObjectContext objectContext, Guid batchProcessUid); 
        string GetParameterResource(ObjectContext objectContext, Guid batchProcessUid);
    }
}
