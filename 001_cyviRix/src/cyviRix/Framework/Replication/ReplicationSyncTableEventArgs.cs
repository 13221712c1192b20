using System;
using System.Collections.Generic;
using ApplicationServer.Interfaces;

namespace cyviRix.Framework.Replication
{
    /// <summary>
    /// One batch of changed rows a replication data retriever hands to its SyncTableEvent handler
    /// (ReplicationCacheTables.SaveData), and what the handler reports back of the commit.
    /// </summary>
    public class ReplicationSyncTableEventArgs : EventArgs
    {
        public Guid cacheMachineUid { get; set; }
        public bool isUpload { get; set; }
        public object lastCopiedObject { get; set; }
        public long? lastCopiedObjectSyncReceivedAnchor { get; set; }
        public DateTime? lastCopiedObjectModifiedDate { get; set; }
        public string UpdateFilter { get; set; }
        public List<ICacheTableValues> ctvsResults { get; set; }
        public List<ICacheTableValues> ctvsToProcess { get; set; }
        public string deleteOrMergeInfo { get; set; }
        public string lockObjectInfo { get; set; }
        public string FailedToCommitXML { get; set; }
        public List<string> CommitedTables { get; set; } = new List<string>();
    }
}
