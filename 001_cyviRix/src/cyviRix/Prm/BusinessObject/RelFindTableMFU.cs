/*
 * Holds a Count for each combination of user, find table and find control behavior, keyed by Uid,
 * plus a factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelFindTableMFU : EntityObject
    {
        /// <summary>
        /// A plain int column; nothing here increments or bounds it, so that is left to callers.
        /// </summary>
        public int Count { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid FindControlBehaviorUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid FindTableUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        public Guid Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelFindTableMFUFactory : ObjectFactory<RelFindTableMFU>
    {
        public RelFindTableMFUFactory(ObjectContext context) : base(context) { }
    }
}
