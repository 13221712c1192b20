/*
 * Stores one history row of a patient's health concern within a care plan. A row holds the concern
 * text, notes, flags, a status key and dates. Its related objects are a question, an answer, a
 * listed concern and a disease, each resolved through its Uid field. GroupingUid and
 * IsCurrentHistoryRow place the row among rows of the same concern. Four link lists keyed on
 * PatientCP_HealthConcernHistoryUid connect it to observation items, patient history, goals and
 * problem diagnoses. PatientCP_HealthConcernHistoryFactory creates and finds these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientCP_HealthConcernHistory : EntityObject
    {
        public Guid PatientCP_HealthConcernHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime ActiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Resolved and set through AnswerUid; Question, CP_HealthConcern and Disease work the same
        /// way with their own Uid fields.
        /// </summary>
        public ListAnswer Answer { get { return GetRelatedObject<ListAnswer>("AnswerUid"); } set { SetRelatedObject("AnswerUid", value); } }
        public Guid AnswerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListCP_HealthConcern CP_HealthConcern { get { return GetRelatedObject<ListCP_HealthConcern>("CP_HealthConcernUid"); } set { SetRelatedObject("CP_HealthConcernUid", value); } }
        public Guid CP_HealthConcernUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListDisease Disease { get { return GetRelatedObject<ListDisease>("DiseaseUid"); } set { SetRelatedObject("DiseaseUid", value); } }
        public string Concern { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid DiseaseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// GroupingUid together with IsCurrentHistoryRow marks which row of a group is current;
        /// both are plain stored values and this class enforces neither.
        /// </summary>
        public Guid GroupingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Nullable, so an active concern may carry no inactive date.
        /// </summary>
        public DateTime? InactiveDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public bool IsCurrentHistoryRow { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsRisk { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// IsDelete and IsRisk are stored flags; setting IsDelete does not remove the row or its
        /// links.
        /// </summary>
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public PatientCP_CarePlan PatientCP_CarePlan { get { return GetRelatedObject<PatientCP_CarePlan>("PatientCP_CarePlanUid"); } set { SetRelatedObject("PatientCP_CarePlanUid", value); } }
        public Guid PatientCP_CarePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListQuestion Question { get { return GetRelatedObject<ListQuestion>("QuestionUid"); } set { SetRelatedObject("QuestionUid", value); } }
        public Guid QuestionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Each of these four lists holds the link rows whose PatientCP_HealthConcernHistoryUid
        /// equals this row's key.
        /// </summary>
        public IEntityObjectList<RelPatientCP_HealthConcern_ObservationItem> RelPatientCP_HealthConcern_ObservationItemPatientCP_HealthConcernHistory { get { return GetRelatedObjects<RelPatientCP_HealthConcern_ObservationItem>("PatientCP_HealthConcernHistoryUid"); } }
        public IEntityObjectList<RelPatientCP_HealthConcern_PatientHistory> RelPatientCP_HealthConcern_PatientHistoryPatientCP_HealthConcernHistory { get { return GetRelatedObjects<RelPatientCP_HealthConcern_PatientHistory>("PatientCP_HealthConcernHistoryUid"); } }
        public IEntityObjectList<RelPatientCP_Goal_PatientCP_HealthConcern> RelPatientCP_Goal_PatientCP_HealthConcernPatientCP_HealthConcernHistory { get { return GetRelatedObjects<RelPatientCP_Goal_PatientCP_HealthConcern>("PatientCP_HealthConcernHistoryUid"); } }
        public IEntityObjectList<RelPatientCP_HealthConcern_PatientProblemDiagnosis> RelPatientCP_HealthConcern_PatientProblemDiagnosisPatientCP_HealthConcernHistory { get { return GetRelatedObjects<RelPatientCP_HealthConcern_PatientProblemDiagnosis>("PatientCP_HealthConcernHistoryUid"); } }
        /// <summary>
        /// StatusUid is a bare key with no related-object property here.
        /// </summary>
        public Guid StatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class PatientCP_HealthConcernHistoryFactory : ObjectFactory<PatientCP_HealthConcernHistory>
    {
        public PatientCP_HealthConcernHistoryFactory(ObjectContext context) : base(context) { }
    }
}
