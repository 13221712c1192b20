using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListCategoryCode : EntityObject
    {
        public Guid ListCategoryCodeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListCategoryCodeFactory : ObjectFactory<ListCategoryCode>
    {
        public ListCategoryCodeFactory(ObjectContext context) : base(context) { }
    }
}
