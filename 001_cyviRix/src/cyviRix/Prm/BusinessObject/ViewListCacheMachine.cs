/*
 * Holds the replication settings of a cache machine, which ViewListCacheMachineFactory creates in
 * an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewListCacheMachine : EntityObject
    {
        public bool ReplicateEverything { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// ReplicationAttachmentSizeKB is measured in kilobytes and TriggerReplicationSeconds in
        /// seconds. Convert before comparing them with byte counts or milliseconds.
        /// </summary>
        public int ReplicationAttachmentSizeKB { get { return GetValue<int>(); } set { SetValue(value); } }
        public int TriggerReplicationSeconds { get { return GetValue<int>(); } set { SetValue(value); } }
    }

    public class ViewListCacheMachineFactory : ObjectFactory<ViewListCacheMachine>
    {
        public ViewListCacheMachineFactory(ObjectContext context) : base(context) { }
    }
}
