/*
 * Abstract base that holds the cache machine row's Guid key and a ReplicationModes enum with fixed
 * values 0 to 2.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class ListCacheMachineBase : EntityObject
    {
        public Guid ListCacheMachineUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public enum ReplicationModes { DisableAutoPurge = 0, DisableDownload = 1, ReplicateEverything = 2 }
    }
}
