/*
 * Maps a vaccine manufacturer list row with a Name and a key property named VaccineMfrUid rather
 * than after the class, plus a factory built on an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListVaccineMfr : EntityObject
    {
        public Guid VaccineMfrUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListVaccineMfrFactory : ObjectFactory<ListVaccineMfr>
    {
        public ListVaccineMfrFactory(ObjectContext context) : base(context) { }
    }
}
