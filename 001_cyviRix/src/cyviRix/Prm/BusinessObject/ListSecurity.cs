using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListSecurity : EntityObject
    {
        public Guid SecurityUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListSecurityFactory : ObjectFactory<ListSecurity>
    {
        public ListSecurityFactory(ObjectContext context) : base(context) { }
    }
}
