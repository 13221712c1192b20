/*
 * Abstract base for one row of a patient's care plan goal history. A row holds the goal's name,
 * value, operator, numeric values and time frames. It also holds the keys that tie it to a care
 * plan, a visit, a question and answer, and an observation item. GroupingUid and
 * IsCurrentHistoryRow place the row within its group of rows. Review rows and intervention links
 * are reached through PatientCP_GoalHistoryUid.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class PatientCP_GoalHistoryBase : EntityObject
    {
        public Guid PatientCP_GoalHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Reviews whose PatientCP_GoalHistoryUid equals this row's key.
        /// </summary>
        public IEntityObjectList<PatientCP_GoalReviewHistory> PatientCP_GoalReviewHistoryPatientCP_GoalHistory { get { return GetRelatedObjects<PatientCP_GoalReviewHistory>("PatientCP_GoalHistoryUid"); } }
        public IEntityObjectList<RelPatientCP_Goal_PatientCP_Intervention> RelPatientCP_Goal_PatientCP_InterventionPatientCP_GoalHistory { get { return GetRelatedObjects<RelPatientCP_Goal_PatientCP_Intervention>("PatientCP_GoalHistoryUid"); } }
        public DateTime ActiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid GroupingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// A stored flag; this class does not keep only one current row per GroupingUid.
        /// </summary>
        public bool IsCurrentHistoryRow { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string PK { get { return GetValue<string>(); } set { SetValue(value); } }
        public PatientCP_CarePlan PatientCP_CarePlan { get { return GetRelatedObject<PatientCP_CarePlan>("PatientCP_CarePlanUid"); } set { SetRelatedObject("PatientCP_CarePlanUid", value); } }
        public Guid PatientCP_CarePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Achieved { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Each time frame is built from its stored string through TimeFrame.Of on read and stored
        /// through TimeFrame.XmlOf on write. The same holds for the other three time frame
        /// properties.
        /// </summary>
        public TimeFrame AchievedDateTimeFrame { get { return TimeFrame.Of(this, GetValue<string>()); } set { SetValue(TimeFrame.XmlOf(value)); } }
        public Guid AnswerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Stored as the Authors enum: Provider is 0 and Patient is 1.
        /// </summary>
        public Authors Author { get { return GetValue<Authors>(); } set { SetValue(value); } }
        public TimeFrame DateToAchieveTimeFrame { get { return TimeFrame.Of(this, GetValue<string>()); } set { SetValue(TimeFrame.XmlOf(value)); } }
        public TimeFrame EndDateTimeFrame { get { return TimeFrame.Of(this, GetValue<string>()); } set { SetValue(TimeFrame.XmlOf(value)); } }
        /// <summary>
        /// Nullable keys such as this one may be absent, unlike QuestionUid and AnswerUid, which
        /// are plain Guid.
        /// </summary>
        public Guid? GoalUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public string GoalValue { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime? InactiveDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid? ObservationItemUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public Operators Operator { get { return GetValue<Operators>(); } set { SetValue(value); } }
        public Guid? ProviderUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public Guid QuestionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int Sequence { get { return GetValue<int>(); } set { SetValue(value); } }
        public TimeFrame StartDateTimeFrame { get { return TimeFrame.Of(this, GetValue<string>()); } set { SetValue(TimeFrame.XmlOf(value)); } }
        /// <summary>
        /// Value1 and Value2 are nullable doubles, so either one may be absent.
        /// </summary>
        public double? Value1 { get { return GetValue<double?>(); } set { SetValue(value); } }
        public double? Value2 { get { return GetValue<double?>(); } set { SetValue(value); } }
        public enum Authors { Provider = 0, Patient = 1 }
        /// <summary>
        /// Operators has two members, Between with value 0 and between with value 1, which differ
        /// only in case.
        /// </summary>
        public enum Operators { Between = 0, between = 1 }
    }
}
