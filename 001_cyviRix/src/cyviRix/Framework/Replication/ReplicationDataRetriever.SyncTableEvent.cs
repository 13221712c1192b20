using System;
using System.Collections.Generic;
using ApplicationServer.Interfaces;

namespace cyviRix.Framework.Replication
{
    public abstract partial class ReplicationDataRetriever
    {
        /// <summary>
        /// Hands one batch of changed rows to the SyncTableEvent handler. The anchor is the retriever's
        /// ProcessSyncReceivedAnchor, which the handler reads from the retriever itself.
        /// </summary>
        public void OnSyncTableEvent(Guid cacheMachineUid, bool isUpload, long syncReceivedAnchor, object lastCopiedObject, long? lastCopiedObjectSyncReceivedAnchor, DateTime? lastCopiedObjectModifiedDate, string updateFilter, List<ICacheTableValues> ctvsResults)
        {
            SyncTableEvent?.Invoke(this, new ReplicationSyncTableEventArgs
            {
                cacheMachineUid = cacheMachineUid,
                isUpload = isUpload,
                lastCopiedObject = lastCopiedObject,
                lastCopiedObjectSyncReceivedAnchor = lastCopiedObjectSyncReceivedAnchor,
                lastCopiedObjectModifiedDate = lastCopiedObjectModifiedDate,
                UpdateFilter = updateFilter,
                ctvsResults = ctvsResults,
            });
        }
    }
}
