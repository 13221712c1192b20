/*
 * Defines the shared shape of a visit entity: the scalar columns of a visit, typed accessors over
 * them, and navigation to the records that hang off the visit. Single links such as Patient,
 * Account or ServiceSite go through GetRelatedObject on their own Uid field. Child collections go
 * through GetRelatedObjects keyed by VisitUid. Records that exist once per visit, such as
 * VisitComplexity, VisitPlan and VisitCommentExtension, go through GetInverseObject on VisitUid.
 * Several columns are exposed twice: once with a plain or enum type, and once through a Null twin
 * typed int? or DateTime? that names the same column.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// Abstract: instances come only from subclasses, which inherit every column and relation
    /// below.
    /// </summary>
    public abstract class VisitBase : EntityObject
    {
        public Guid AccountUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AppointmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// BasedOnTypeIDNull and BasedOnTypeID read the same BasedOnTypeID column, the first as
        /// int? and the second as the VisitComplexityBase.BasedOnTypeIDs enum, so writing either
        /// changes what the other reads.
        /// </summary>
        public int? BasedOnTypeIDNull { get { return GetValue<int?>("BasedOnTypeID"); } set { SetValue(value, "BasedOnTypeID"); } }
        public Guid ClinicalNoteTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime CompletedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// CompletedDate gives a DateTime, while CompletedDateNull reads the same column as
        /// DateTime?, so only the latter can show that no completion date is stored.
        /// </summary>
        public DateTime? CompletedDateNull { get { return GetValue<DateTime?>("CompletedDate"); } set { SetValue(value, "CompletedDate"); } }
        public string CounselingDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// CounselingTime and FaceToFaceTime are nullable DateTime values, so a visit can lack
        /// either one without a placeholder date.
        /// </summary>
        public DateTime? CounselingTime { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public DateTime DefaultEndTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime DefaultStartTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public int DocumentMdmSelect { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// DocumentMdmSelect and LevelOfCare follow the same int and int? pairing, each over one
        /// column.
        /// </summary>
        public int? DocumentMdmSelectNull { get { return GetValue<int?>("DocumentMdmSelect"); } set { SetValue(value, "DocumentMdmSelect"); } }
        public DateTime? FaceToFaceTime { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        /// <summary>
        /// FinancialCenter and FinancialCenterUid share the FinancialCenterUid key. The same
        /// pattern holds for Historian with HistorianUid, and for each object property below with
        /// its Uid field.
        /// </summary>
        public FinancialCenter FinancialCenter { get { return GetRelatedObject<FinancialCenter>("FinancialCenterUid"); } set { SetRelatedObject("FinancialCenterUid", value); } }
        public Guid FinancialCenterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListMisc Historian { get { return GetRelatedObject<ListMisc>("HistorianUid"); } set { SetRelatedObject("HistorianUid", value); } }
        public string HistorianRepName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid HistorianUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsComplete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsCompleted { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public int LevelOfCare { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? LevelOfCareNull { get { return GetValue<int?>("LevelOfCare"); } set { SetValue(value, "LevelOfCare"); } }
        public Guid PatientCaseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProviderSignatureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ReferredByProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string RelatedEntityObjects { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid RenderingProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ServiceSiteTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid SupervisingProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool TransitionOfCare { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string VisitActionItem { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// VisitDate is a NeoDate, unlike the DateTime columns around it, so it is read and written
        /// through that type.
        /// </summary>
        public NeoDate VisitDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        /// <summary>
        /// VisitType is a raw int next to VisitTypeUid. They are separate columns, and this class
        /// does no conversion between them.
        /// </summary>
        public int VisitType { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid VisitTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VoiceAttachmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Each list property like this one runs GetRelatedObjects on VisitUid, returning the
        /// records whose VisitUid matches this visit. There is no setter.
        /// </summary>
        public IEntityObjectList<ASLVAdditionalInformation> ASLVAdditionalInformationVisit { get { return GetRelatedObjects<ASLVAdditionalInformation>("VisitUid"); } }
        public Account Account { get { return GetRelatedObject<Account>("AccountUid"); } set { SetRelatedObject("AccountUid", value); } }
        public Appointment Appointment { get { return GetRelatedObject<Appointment>("AppointmentUid"); } set { SetRelatedObject("AppointmentUid", value); } }
        public VisitComplexityBase.BasedOnTypeIDs BasedOnTypeID { get { return GetValue<VisitComplexityBase.BasedOnTypeIDs>(); } set { SetValue(value); } }
        public ListClinicalNoteType ClinicalNoteType { get { return GetRelatedObject<ListClinicalNoteType>("ClinicalNoteTypeUid"); } set { SetRelatedObject("ClinicalNoteTypeUid", value); } }
        /// <summary>
        /// CurrentEntityName is the constant entity name Visit, usable wherever a string naming
        /// this entity is needed.
        /// </summary>
        public const string CurrentEntityName = "Visit";
        public IEntityObjectList<ImmunizationHistory> ImmunizationHistoryVisit { get { return GetRelatedObjects<ImmunizationHistory>("VisitUid"); } }
        public IEntityObjectList<ObservationOrder> ObservationOrderVisit { get { return GetRelatedObjects<ObservationOrder>("VisitUid"); } }
        public IEntityObjectList<ObservationValue> ObservationValueVisit { get { return GetRelatedObjects<ObservationValue>("VisitUid"); } }
        public Patient Patient { get { return GetRelatedObject<Patient>("PatientUid"); } set { SetRelatedObject("PatientUid", value); } }
        public PatientCase PatientCase { get { return GetRelatedObject<PatientCase>("PatientCaseUid"); } set { SetRelatedObject("PatientCaseUid", value); } }
        public IEntityObjectList<PatientProblemDiagnosisHistory> PatientProblemDiagnosisHistoryVisit { get { return GetRelatedObjects<PatientProblemDiagnosisHistory>("VisitUid"); } }
        /// <summary>
        /// Provider, RenderingProvider and SupervisingProvider all return Provider objects, but
        /// through three different keys: ProviderUid, RenderingProviderUid and
        /// SupervisingProviderUid. One visit can therefore name three distinct providers, or the
        /// same provider three times.
        /// </summary>
        public Provider Provider { get { return GetRelatedObject<Provider>("ProviderUid"); } set { SetRelatedObject("ProviderUid", value); } }
        public ProviderSignature ProviderSignature { get { return GetRelatedObject<ProviderSignature>("ProviderSignatureUid"); } set { SetRelatedObject("ProviderSignatureUid", value); } }
        public IEntityObjectList<RelAttachmentGroup> RelAttachmentGroupVisit { get { return GetRelatedObjects<RelAttachmentGroup>("VisitUid"); } }
        public IEntityObjectList<RelVisitMedication> RelVisitMedicationVisit { get { return GetRelatedObjects<RelVisitMedication>("VisitUid"); } }
        public Provider RenderingProvider { get { return GetRelatedObject<Provider>("RenderingProviderUid"); } set { SetRelatedObject("RenderingProviderUid", value); } }
        public ListServiceSite ServiceSite { get { return GetRelatedObject<ListServiceSite>("ServiceSiteUid"); } set { SetRelatedObject("ServiceSiteUid", value); } }
        public IEntityObjectList<Superbill> SuperbillVisit { get { return GetRelatedObjects<Superbill>("VisitUid"); } }
        public Provider SupervisingProvider { get { return GetRelatedObject<Provider>("SupervisingProviderUid"); } set { SetRelatedObject("SupervisingProviderUid", value); } }
        /// <summary>
        /// TypeOfService is typed as VisitComplexityBase.TypeOfServices, an enum nested in the same
        /// class as the BasedOnTypeIDs enum used by BasedOnTypeID.
        /// </summary>
        public VisitComplexityBase.TypeOfServices TypeOfService { get { return GetValue<VisitComplexityBase.TypeOfServices>(); } set { SetValue(value); } }
        public IEntityObjectList<VisitCC> VisitCCVisit { get { return GetRelatedObjects<VisitCC>("VisitUid"); } }
        public IEntityObjectList<VisitCoSign> VisitCoSignVisit { get { return GetRelatedObjects<VisitCoSign>("VisitUid"); } }
        /// <summary>
        /// GetInverseObject returns the single VisitCommentExtension whose VisitUid is this visit.
        /// VisitCommentVisit, by contrast, returns all matching VisitComment records as a list.
        /// </summary>
        public VisitCommentExtension VisitCommentExtensionVisit { get { return GetInverseObject<VisitCommentExtension>("VisitUid"); } }
        public IEntityObjectList<VisitComment> VisitCommentVisit { get { return GetRelatedObjects<VisitComment>("VisitUid"); } }
        public VisitComplexity VisitComplexityVisit { get { return GetInverseObject<VisitComplexity>("VisitUid"); } }
        public IEntityObjectList<VisitDiagnosis> VisitDiagnosisVisit { get { return GetRelatedObjects<VisitDiagnosis>("VisitUid"); } }
        public IEntityObjectList<VisitEduForm> VisitEduFormVisit { get { return GetRelatedObjects<VisitEduForm>("VisitUid"); } }
        public IEntityObjectList<VisitHpi> VisitHpiVisit { get { return GetRelatedObjects<VisitHpi>("VisitUid"); } }
        public IEntityObjectList<VisitPE> VisitPEVisit { get { return GetRelatedObjects<VisitPE>("VisitUid"); } }
        /// <summary>
        /// VisitPlanVisitPreferred yields one VisitPlan for the visit through GetInverseObject, not
        /// a list.
        /// </summary>
        public VisitPlan VisitPlanVisitPreferred { get { return GetInverseObject<VisitPlan>("VisitUid"); } }
        public IEntityObjectList<VisitExercise> VisitExerciseVisit { get { return GetRelatedObjects<VisitExercise>("VisitUid"); } }
        public IEntityObjectList<VisitDiet> VisitDietVisit { get { return GetRelatedObjects<VisitDiet>("VisitUid"); } }
        public IEntityObjectList<VisitProcedure> VisitProcedureVisit { get { return GetRelatedObjects<VisitProcedure>("VisitUid"); } }
        public IEntityObjectList<VisitRos> VisitRosVisit { get { return GetRelatedObjects<VisitRos>("VisitUid"); } }
        /// <summary>
        /// VoiceAttachment resolves VoiceAttachmentUid into the related VoiceAttachment object, and
        /// setting it writes that key.
        /// </summary>
        public VoiceAttachment VoiceAttachment { get { return GetRelatedObject<VoiceAttachment>("VoiceAttachmentUid"); } set { SetRelatedObject("VoiceAttachmentUid", value); } }
    }
}
