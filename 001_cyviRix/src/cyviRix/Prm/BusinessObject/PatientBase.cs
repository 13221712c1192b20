/*
 * Abstract base for the entity named "Patient". It holds the patient's keys, flags and text
 * fields, and exposes related records such as appointments, medications and conditions through
 * their PatientUid field. GetDefaultReferringProviderGuid needs an ObjectContext from the caller,
 * because it queries provider relationships through a new factory instead of the related lists. It
 * returns the provider of the first active relationship whose care type names a referring role and
 * whose care type window covers the given date.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class PatientBase : EntityObject
    {
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        /// <summary>
        /// The provider of the patient's active relationship whose care type names a referring provider and that runs on the
        /// date; Guid.Empty when there is none.
        /// </summary>
        public Guid GetDefaultReferringProviderGuid(ObjectContext context, DateTime asOf)
        {
            // Only this patient's relationships that are not inactive are loaded. The first one to
            // pass the checks wins, so the order the query returns them in decides the result when
            // several match.
            foreach (PatientProviderRelationship relationship in new PatientProviderRelationshipFactory(context).Find("PatientUid = {0} and Inactive = {1}", PatientUid, false))
            {
                // The care type and its name are null-checked before IndexOf runs. The match
                // ignores case, so both "Referring Provider" and "referral" pass.
                if (relationship.ProviderCareType != null && relationship.ProviderCareType.Name != null && relationship.ProviderCareType.Name.IndexOf("Referr", StringComparison.OrdinalIgnoreCase) >= 0
                    && (NeoDate.IsNullOrEmpty(relationship.CareTypeActiveFrom) || relationship.CareTypeActiveFrom.Value <= asOf)
                    && (NeoDate.IsNullOrEmpty(relationship.CareTypeActiveUntil) || relationship.CareTypeActiveUntil.Value >= asOf.Date))
                {
                    return relationship.ProviderUid;
                }
            }
            // Also returned when the patient has no active relationships at all.
            return Guid.Empty;
        }
        public string Age { get { return GetValue<string>(); } set { SetValue(value); } }
        public int AgeInYears { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// Each list property such as this one is read through GetRelatedObjects on the related
        /// entity's PatientUid field.
        /// </summary>
        public IEntityObjectList<Appointment> AppointmentPatient { get { return GetRelatedObjects<Appointment>("PatientUid"); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public IEntityObjectList<ImmunizationHistory> ImmunizationHistoryPatient { get { return GetRelatedObjects<ImmunizationHistory>("PatientUid"); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string MedicalRecordNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public IEntityObjectList<PatientCareManagement> PatientCareManagementPatient { get { return GetRelatedObjects<PatientCareManagement>("PatientUid"); } }
        public IEntityObjectList<PatientHMRule> PatientHMRulePatient { get { return GetRelatedObjects<PatientHMRule>("PatientUid"); } }
        /// <summary>
        /// Uses the two-type overload, so it returns a PatientHistoryRelation rather than a plain
        /// entity list.
        /// </summary>
        public PatientHistoryRelation PatientHistoryPatient { get { return GetRelatedObjects<PatientHistory, PatientHistoryRelation>("PatientUid"); } }
        public IEntityObjectList<PatientPharmacy> PatientPharmacyPatient { get { return GetRelatedObjects<PatientPharmacy>("PatientUid"); } }
        public IEntityObjectList<PatientProblemDiagnosisHistory> PatientProblemDiagnosisHistoryPatient { get { return GetRelatedObjects<PatientProblemDiagnosisHistory>("PatientUid"); } }
        public string PatientStory { get { return GetValue<string>(); } set { SetValue(value); } }
        public IEntityObjectList<PatienteRxEligibility> PatienteRxEligibilityPatient { get { return GetRelatedObjects<PatienteRxEligibility>("PatientUid"); } }
        public Person Person { get { return GetRelatedObject<Person>("PersonUid"); } set { SetRelatedObject("PersonUid", value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListPatientCondition PrimaryCondition { get { return GetRelatedObject<ListPatientCondition>("PrimaryConditionUid"); } set { SetRelatedObject("PrimaryConditionUid", value); } }
        public Guid PrimaryConditionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Provider Provider { get { return GetRelatedObject<Provider>("ProviderUid"); } set { SetRelatedObject("ProviderUid", value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public IEntityObjectList<RelPatientCondition> RelPatientConditionPatient { get { return GetRelatedObjects<RelPatientCondition>("PatientUid"); } }
        public IEntityObjectList<RelPatientMedication> RelPatientMedicationPatient { get { return GetRelatedObjects<RelPatientMedication>("PatientUid"); } }
        public IEntityObjectList<RelPatientProgram> RelPatientProgramPatient { get { return GetRelatedObjects<RelPatientProgram>("PatientUid"); } }
        public string ReportCaption { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListServiceSite ServiceSite { get { return GetRelatedObject<ListServiceSite>("ServiceSiteUid"); } set { SetRelatedObject("ServiceSiteUid", value); } }
        public Guid ServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid SupervisingProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string UserDefinedXml { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool eRXHPatientConsent { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Field names as string constants, for code that must name a field by string.
        /// </summary>
        public static class DatabaseMetaData { public const string ExternalID = "ExternalID"; public const string PersonUid = "PersonUid"; }
        public static class MetaData { public const string eRXHPatientConsent = "eRXHPatientConsent"; }
        public enum PatientPerson { Person = 0 }
        /// <summary>
        /// Entity name "Patient", which differs from this class's own name.
        /// </summary>
        public const string CurrentEntityName = "Patient";
        public const string PersonUidProperty = "PersonUid";
    }
}
