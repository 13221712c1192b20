/*
 * Gives a person a race from ListRace, with a display order, a last-modified date and its own
 * RelPersonRaceUid key. Race and Person load the objects named by RaceUid and PersonUid, and a
 * factory bound to an ObjectContext builds these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelPersonRace : EntityObject
    {
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid RaceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RelPersonRaceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Person Person { get { return GetRelatedObject<Person>("PersonUid"); } set { SetRelatedObject("PersonUid", value); } }
        public ListRace Race { get { return GetRelatedObject<ListRace>("RaceUid"); } set { SetRelatedObject("RaceUid", value); } }
    }

    public class RelPersonRaceFactory : ObjectFactory<RelPersonRace>
    {
        public RelPersonRaceFactory(ObjectContext context) : base(context) { }
    }
}
