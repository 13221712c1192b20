/*
 * Maps a vaccine route list row, a Name and a VaccineRouteUid key, with a factory built on an
 * ObjectContext. Both properties go through GetValue and SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListVaccineRoute : EntityObject
    {
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid VaccineRouteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListVaccineRouteFactory : ObjectFactory<ListVaccineRoute>
    {
        public ListVaccineRouteFactory(ObjectContext context) : base(context) { }
    }
}
