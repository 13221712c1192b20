/*
 * Maps an age group list row that exposes only its Guid key. The factory binds the type to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListAgeGroup : EntityObject
    {
        public Guid ListAgeGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListAgeGroupFactory : ObjectFactory<ListAgeGroup>
    {
        public ListAgeGroupFactory(ObjectContext context) : base(context) { }
    }
}
