/*
 * Tracks one replication job for a table object: the action and status codes, the sync anchors and
 * dates reached so far, the last object copied, object detail XML, and the names and keys involved
 * when objects are merged.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class UDFViewReplicationJob : EntityObject
    {
        /// <summary>
        /// Action and Status are plain ints with no enum here, so their meanings are set by
        /// whatever code writes them.
        /// </summary>
        public int Action { get { return GetValue<int>(); } set { SetValue(value); } }
        public string LastCopiedObject { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime? LastCopiedObjectModifiedDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        /// <summary>
        /// The per-object anchor and the dates are nullable, but LastSyncReceivedAnchor is a plain
        /// long and always holds a number.
        /// </summary>
        public long? LastCopiedObjectSyncReceivedAnchor { get { return GetValue<long?>(); } set { SetValue(value); } }
        public DateTime? LastExternalSyncDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public DateTime? LastSyncDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public long LastSyncReceivedAnchor { get { return GetValue<long>(); } set { SetValue(value); } }
        public string ObjectDetailXml { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ObjectUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ReplicationQueueUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int Status { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool SyncInitialized { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string TableName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MergeOriginalName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid MergeNewObjectUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string MergeNewName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// ObjectExist and MergeNewObjectExist are separate flags for the original object and the
        /// new object of a merge.
        /// </summary>
        public bool ObjectExist { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool MergeNewObjectExist { get { return GetValue<bool>(); } set { SetValue(value); } }
    }
}
