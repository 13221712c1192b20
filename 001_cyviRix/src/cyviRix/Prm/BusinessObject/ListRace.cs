/*
 * Maps a race row with a name and an ANSI code under its RaceUid key, plus a factory that creates
 * and finds race rows in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListRace : EntityObject
    {
        public string ANSICode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid RaceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListRaceFactory : ObjectFactory<ListRace>
    {
        public ListRaceFactory(ObjectContext context) : base(context) { }
    }
}
