/*
 * Holds a region row as a Guid key and a name, each read and written through the entity base's
 * GetValue and SetValue, with a factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListRegion : EntityObject
    {
        public Guid ListRegionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListRegionFactory : ObjectFactory<ListRegion>
    {
        public ListRegionFactory(ObjectContext context) : base(context) { }
    }
}
