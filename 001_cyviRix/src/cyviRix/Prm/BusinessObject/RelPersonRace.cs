using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelPersonRace : EntityObject
    {
    }

    public class RelPersonRaceFactory : ObjectFactory<RelPersonRace>
    {
        public RelPersonRaceFactory(ObjectContext context) : base(context) { }
    }
}
