/*
 * Maps a vaccine admin list row that holds nothing but its Guid key, and declares a factory for it
 * built on an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListVaccineAdmin : EntityObject
    {
        public Guid ListVaccineAdminUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListVaccineAdminFactory : ObjectFactory<ListVaccineAdmin>
    {
        public ListVaccineAdminFactory(ObjectContext context) : base(context) { }
    }
}
