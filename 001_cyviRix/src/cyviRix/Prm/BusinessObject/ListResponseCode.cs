using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListResponseCode : EntityObject
    {
        public Guid ListResponseCodeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListResponseCodeFactory : ObjectFactory<ListResponseCode>
    {
        public ListResponseCodeFactory(ObjectContext context) : base(context) { }
    }
}
