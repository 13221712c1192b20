/*
 * Maps a vaccine funding source list row, a Guid key plus a Name, with a matching factory built on
 * an ObjectContext. Both properties read and write through GetValue and SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListVaccineFundingSource : EntityObject
    {
        public Guid ListVaccineFundingSourceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListVaccineFundingSourceFactory : ObjectFactory<ListVaccineFundingSource>
    {
        public ListVaccineFundingSourceFactory(ObjectContext context) : base(context) { }
    }
}
