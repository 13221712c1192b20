using System;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The record-keeping columns a top-level entity carries beside its data: who changed it last and when, and whether users defined it.</summary>
    public abstract class AggregateRoot : EntityObject
    {
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public bool UserDefined { get { return GetValue<bool>(); } set { SetValue(value); } }
    }
}
