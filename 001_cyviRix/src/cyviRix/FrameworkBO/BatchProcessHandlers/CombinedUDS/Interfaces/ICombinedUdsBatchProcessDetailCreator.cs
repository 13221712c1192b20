/*
 * Declares creating details for a batch process and user in an object context, taking a
 * CancellationToken so callers can request cancellation.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Threading;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Interfaces
{
    public interface ICombinedUdsBatchProcessDetailCreator
    {
        void Create(ObjectContext objectContext, BatchProcess batchProcess, Guid userUid, CancellationToken cancellationToken);
    }
}
