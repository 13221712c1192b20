/*
 * Links a PatientCP goal history to a PatientCP health concern history, each by Guid, and the row
 * has its own Guid key. Only the goal side has a loaded object, PatientCP_GoalHistory, read
 * through PatientCP_GoalHistoryUid. The health concern side is a bare Guid. A factory bound to an
 * ObjectContext builds these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelPatientCP_Goal_PatientCP_HealthConcern : EntityObject
    {
        public Guid RelPatientCP_Goal_PatientCP_HealthConcernUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public PatientCP_GoalHistory PatientCP_GoalHistory { get { return GetRelatedObject<PatientCP_GoalHistory>("PatientCP_GoalHistoryUid"); } set { SetRelatedObject("PatientCP_GoalHistoryUid", value); } }
        public Guid PatientCP_GoalHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientCP_HealthConcernHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelPatientCP_Goal_PatientCP_HealthConcernFactory : ObjectFactory<RelPatientCP_Goal_PatientCP_HealthConcern>
    {
        public RelPatientCP_Goal_PatientCP_HealthConcernFactory(ObjectContext context) : base(context) { }
    }
}
