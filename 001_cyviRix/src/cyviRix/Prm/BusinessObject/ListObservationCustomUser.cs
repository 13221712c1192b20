/*
 * Maps an observation custom user row by its key and lists the RelObservationCustomUser rows whose
 * ObservationCustomUserUid column points at it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListObservationCustomUser : EntityObject
    {
        public Guid ListObservationCustomUserUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public IEntityObjectList<RelObservationCustomUser> RelObservationCustomUserObservationCustomUser { get { return GetRelatedObjects<RelObservationCustomUser>("ObservationCustomUserUid"); } }
    }
}
