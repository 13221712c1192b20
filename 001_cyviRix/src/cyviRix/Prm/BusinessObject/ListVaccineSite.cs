/*
 * Maps a vaccine site list row, a Name and a VaccineSiteUid key, alongside a factory built on an
 * ObjectContext. Both properties read and write through GetValue and SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListVaccineSite : EntityObject
    {
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid VaccineSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListVaccineSiteFactory : ObjectFactory<ListVaccineSite>
    {
        public ListVaccineSiteFactory(ObjectContext context) : base(context) { }
    }
}
