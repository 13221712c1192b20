/*
 * Links a PatientCP goal history to a PatientCP intervention history. Only the intervention side
 * has a loaded object, PatientCP_InterventionHistory, read through
 * PatientCP_InterventionHistoryUid. The goal side is a bare Guid, and a factory bound to an
 * ObjectContext builds these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelPatientCP_Goal_PatientCP_Intervention : EntityObject
    {
        public Guid PatientCP_GoalHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public PatientCP_InterventionHistory PatientCP_InterventionHistory { get { return GetRelatedObject<PatientCP_InterventionHistory>("PatientCP_InterventionHistoryUid"); } set { SetRelatedObject("PatientCP_InterventionHistoryUid", value); } }
        public Guid PatientCP_InterventionHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelPatientCP_Goal_PatientCP_InterventionFactory : ObjectFactory<RelPatientCP_Goal_PatientCP_Intervention>
    {
        public RelPatientCP_Goal_PatientCP_InterventionFactory(ObjectContext context) : base(context) { }
    }
}
