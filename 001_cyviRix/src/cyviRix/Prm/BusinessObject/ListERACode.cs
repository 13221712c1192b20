/*
 * ERA code list entry with a Guid key and a Description, plus the factory that creates it in an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListERACode : EntityObject
    {
        public Guid ListERACodeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Description { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListERACodeFactory : ObjectFactory<ListERACode>
    {
        public ListERACodeFactory(ObjectContext context) : base(context) { }
    }
}
