/*
 * Fund type list entry with a Guid key and a Name, plus the factory that creates it in an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListFundType : EntityObject
    {
        public Guid ListFundTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListFundTypeFactory : ObjectFactory<ListFundType>
    {
        public ListFundTypeFactory(ObjectContext context) : base(context) { }
    }
}
