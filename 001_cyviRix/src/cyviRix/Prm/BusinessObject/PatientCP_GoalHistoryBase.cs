using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class PatientCP_GoalHistoryBase : EntityObject
    {
        public Guid PatientCP_GoalHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public IEntityObjectList<PatientCP_GoalReviewHistory> PatientCP_GoalReviewHistoryPatientCP_GoalHistory { get { return GetRelatedObjects<PatientCP_GoalReviewHistory>("PatientCP_GoalHistoryUid"); } }
        public IEntityObjectList<RelPatientCP_Goal_PatientCP_Intervention> RelPatientCP_Goal_PatientCP_InterventionPatientCP_GoalHistory { get { return GetRelatedObjects<RelPatientCP_Goal_PatientCP_Intervention>("PatientCP_GoalHistoryUid"); } }
        public DateTime ActiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid GroupingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsCurrentHistoryRow { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string PK { get { return GetValue<string>(); } set { SetValue(value); } }
        public PatientCP_CarePlan PatientCP_CarePlan { get { return GetRelatedObject<PatientCP_CarePlan>("PatientCP_CarePlanUid"); } set { SetRelatedObject("PatientCP_CarePlanUid", value); } }
        public Guid PatientCP_CarePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public enum Operators { Between = 0, between = 1 }
    }
}
