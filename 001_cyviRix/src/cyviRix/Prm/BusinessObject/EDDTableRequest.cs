/*
 * Entity for an EDD table request tied to a profile. It records the table model type as a raw int,
 * whether a change was detected and whether the request is inactive; the factory binds it to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class EDDTableRequest : EntityObject
    {
        public bool ChangeDetected { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid ProfileUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int TableModelType { get { return GetValue<int>(); } set { SetValue(value); } }
    }

    public class EDDTableRequestFactory : ObjectFactory<EDDTableRequest>
    {
        public EDDTableRequestFactory(ObjectContext context) : base(context) { }
    }
}
