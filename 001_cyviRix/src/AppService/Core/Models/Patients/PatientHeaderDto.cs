/*
 * A flat set of settable properties that describes one patient: identity, demographics,
 * appointments, pharmacy, insurance, care coordinator and clinical rule flags. It has no behavior
 * and enforces no invariants, so any property may be left at its default. Contacts, Insurances,
 * Pharmacies, AdditionalPharmacies, Programs and CDSRuleProcedureList are typed as object, so
 * their shape depends on whatever code fills them. HieIntegrationPartners is the only typed list.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.FND.Allergies;

namespace AppService.Core.Models.Patients
{
    public class PatientHeaderDto
    {
        public object AdditionalPharmacies { get; set; }
        /// <summary>
        /// Nullable, so null means no attachment group is set.
        /// </summary>
        public Guid? AdvancedDirectiveAttachmentGroupId { get; set; }
        public string AdvancedDirectiveName { get; set; }
        /// <summary>
        /// Age, Balance and DateOfBirth are strings that are already formatted. They cannot be
        /// compared or sorted as numbers or dates without parsing them first.
        /// </summary>
        public string Age { get; set; }
        public string Balance { get; set; }
        public string BirthGender { get; set; }
        public string CDSRule { get; set; }
        public object CDSRuleProcedureList { get; set; }
        public CareCoordinatorDto CareCoordinator { get; set; }
        public object Contacts { get; set; }
        public string DateOfBirth { get; set; }
        public DateTime? EMVisitDate { get; set; }
        public string ExternalId { get; set; }
        public string FullName { get; set; }
        public string GAToolbar { get; set; }
        public string Gender { get; set; }
        public string GenderIdentity { get; set; }
        public bool HasPatientHmRule { get; set; }
        public bool HasPortalAccount { get; set; }
        public List<AppService.Core.Models.Common.IntegrationPartnerDto> HieIntegrationPartners { get; set; }
        public Guid? HmRuleId { get; set; }
        public object Insurances { get; set; }
        public bool Interpreter { get; set; }
        public bool IsCDSRuleOverdue { get; set; }
        public bool IsPreferredContact { get; set; }
        public DateTime? LastAppointmentDate { get; set; }
        public string MedicalRecordNumber { get; set; }
        public DateTime? NextAppointmentDate { get; set; }
        public string PatientCondition { get; set; }
        /// <summary>
        /// A plain int with no enum behind it, so an unset value reads as 0.
        /// </summary>
        public int PatientConditionColor { get; set; }
        public string PatientContactEmail { get; set; }
        public string PatientContactPhoneNumber { get; set; }
        public PatientAllergyStatusEnum PatientDrugAllergyStatus { get; set; }
        /// <summary>
        /// Not nullable, so an unset header still carries Guid.Empty instead of null.
        /// </summary>
        public Guid PatientId { get; set; }
        public object Pharmacies { get; set; }
        public string PharmacyName { get; set; }
        public string PharmacyZipCode { get; set; }
        public string PracticeProvider { get; set; }
        public string PreferredLanguage { get; set; }
        public object Programs { get; set; }
        public string ServiceSite { get; set; }
        public bool Translator { get; set; }
    }
}
