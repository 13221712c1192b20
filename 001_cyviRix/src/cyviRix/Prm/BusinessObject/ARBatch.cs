using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ARBatch : EntityObject
    {
        public string ARBatchState { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ARBatchUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsClosed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsLocked { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsOpen { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime GLDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid OwnerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ARBatchFactory : ObjectFactory<ARBatch>
    {
        public ARBatchFactory(ObjectContext context) : base(context) { }
    }
}
