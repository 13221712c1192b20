/*
 * Diet list entry with a Guid key and a Name, and a factory that creates ListDiet objects bound to
 * a given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListDiet : EntityObject
    {
        public Guid DietUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListDietFactory : ObjectFactory<ListDiet>
    {
        public ListDietFactory(ObjectContext context) : base(context) { }
    }
}
