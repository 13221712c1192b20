using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Superbill : EntityObject
    {
        public DateTime FirstFiledDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime LastFiledDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
    }

    public class SuperbillFactory : ObjectFactory<Superbill>
    {
        public SuperbillFactory(ObjectContext context) : base(context) { }
    }
}
