/*
 * Holds a LastModifiedDate for each combination of user, find table and find control behavior,
 * keyed by Uid, plus a factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelFindTableMRU : EntityObject
    {
        public Guid FindControlBehaviorUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid FindTableUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The only time column here; where RelFindTableMFU carries a Count, this row carries a
        /// date instead.
        /// </summary>
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid UserUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        public Guid Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelFindTableMRUFactory : ObjectFactory<RelFindTableMRU>
    {
        public RelFindTableMRUFactory(ObjectContext context) : base(context) { }
    }
}
