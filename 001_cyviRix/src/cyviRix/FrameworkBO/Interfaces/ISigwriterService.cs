/*
 * Contract for the prescription sig writer. It moves data between MedicationSIG or
 * RelVisitMedication entities and a SigwriterResultsDto: the Initialize and Get...From members
 * fill or build that DTO, and PopulateMedicationFromSigwriterResults writes one back into a
 * MedicationSIG and returns ValidationResults. It also answers permission questions per
 * SigWriterType and checks drug settings such as specialty, maintenance and high-risk status
 * against an object context.
 */
using AppService.Core.Models.Dosing;
using AppService.Core.Models.Lists.Medications;
using AppService.Core.Models.Medication;
using AppService.Core.Repositories.Medication;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.Rx;
using Neo.Core;
using System;
using System.Collections.Generic;
using ProcedureDto = AppService.Core.Models.Lists.ProcedureDto;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface ISigwriterService
    {
        void ApplyVariableDosing(PatientDosingDetailsDto patientDosingDetails, SigwriterResultsDto sigwriterResults);
        /// <summary>
        /// The return type is void, so the caller-owned validationResults list is where this member
        /// can report problems.
        /// </summary>
        void AssociateProcedure(ProcedureDto dto, SigWriterType sigType, bool isSampleGiven, MedicationSIG medication, List<ValidationResult> validationResults);
        /// <summary>
        /// Derives an end date from startDate using the refill count and the days value.
        /// </summary>
        DateTime CalculateSigEndDate(DateTime startDate, int refills, int days);
        /// <summary>
        /// These Can... members answer capability questions per SigWriterType, some also per drug.
        /// They take no object context parameter.
        /// </summary>
        bool CanIncludeMonograph(SigWriterType sigType, DrugDto drug);
        bool CanSendSurescriptsFlags(SigWriterType sigType);
        bool CanSetConsent(SigWriterType sigType, DrugDto drug);
        bool CanSetPrescriber(SigWriterType sigType);
        bool HasRxDiscontinueRights();
        /// <summary>
        /// The nullable bool gives a third outcome, null, besides yes and no. The out parameter
        /// separately reports whether the specialty check is enabled, which CheckIsSpecialtyEnabled
        /// also answers on its own.
        /// </summary>
        bool? CheckIsSpecialty(ObjectContext objectContext, string ndc, string rxnorm, Guid providerId, Guid? serviceSiteId, out bool isEnabled);
        bool CheckIsSpecialtyEnabled(ObjectContext objectContext);
        /// <summary>
        /// Keyed on NDC, RxNorm and SPI strings rather than on a provider and site; it also has
        /// null as a possible result.
        /// </summary>
        bool? CheckIsSpecialtyMedication(ObjectContext objectContext, string ndc, string rxnorm, string spi);
        /// <summary>
        /// Both settings checks take an integer medication id; the maintenance check is also per
        /// provider, but the high-risk check below is not.
        /// </summary>
        bool CheckMaintenanceDrugSettings(ObjectContext objectContext, int medId, Guid providerId);
        bool CheckHighRiskDrugSettings(ObjectContext objectContext, int medId);
        /// <summary>
        /// This overload lets the caller choose whether diagnoses and problems are copied, which
        /// the overload below leaves out.
        /// </summary>
        void CloneMedicationSigObject(MedicationSIG oSource, MedicationSIG oTarget, bool cloneDx, bool cloneProblems);
        /// <summary>Copies the sig and its details without its diagnoses and problems.</summary>
        void CloneMedicationSigObject(MedicationSIG oSource, MedicationSIG oTarget, bool cloneSigDetails = true);
        /// <summary>
        /// maxRows is optional and nullable; leaving it out passes null.
        /// </summary>
        List<Provider> GetAuthorizedPrescriberList(ObjectContext objectContext, SigWriterType sigType, int? maxRows = null);
        /// <summary>
        /// Takes the currently chosen pharmacy id together with the patient when picking a default
        /// pharmacy.
        /// </summary>
        ListPharmacy GetDefaultPharmacy(ObjectContext oc, Patient patient, Guid currentPharmacyUid);
        Provider GetDefaultProvider(ObjectContext oc, Guid currentUserId, SigWriterType sigType, Visit visit);
        SigwriterResultsDto GetDesktopSigwriterResults(SigWriterType sigType, RelVisitMedication relVisitMedication);
        /// <summary>
        /// The result is a nullable decimal, so a frequency can yield null rather than a per-day
        /// number.
        /// </summary>
        decimal? GetFrequencyTimesPerDay(MedicationFrequencyDto frequency);
        /// <summary>
        /// Both source entities are optional and default to null, so a call may supply either, both
        /// or neither.
        /// </summary>
        SigwriterResultsDto GetSigwriterResultsFromMedication(ConsentParameters consentParams, SigWriterType sigType, RelVisitMedication relVisitMedication = null, MedicationSIG medicationSig = null);
        SigwriterResultsDto.VariableDosingDto GetVariableDosingFromMedication(SigWriterType sigType, SigText parsedSigXml);
        /// <summary>
        /// Fills the supplied results DTO in place rather than returning one; quantityRemaining is
        /// a double, while GetTotalQuantity works in decimal.
        /// </summary>
        void InitializeForChangeMedication(ObjectContext oc, Guid currentUserId, SigWriterType sigType, double quantityRemaining, Guid visitId, SigwriterResultsDto sigwriterResults);
        /// <summary>
        /// Also fills the DTO in place; visitId is nullable here, whereas the change initializer
        /// requires one.
        /// </summary>
        void InitializeNewMedication(ObjectContext oc, Guid currentUserId, SigWriterType sigType, Guid patientId, Guid? visitId, SigwriterResultsDto sigwriterResults);
        bool IsConsentRequired(SigWriterType sigType);
        ValidationResults PopulateMedicationFromSigwriterResults(SigWriterType sigType, SigwriterResultsDto sigwriterResults, MedicationSIG medication, Guid currentUserId);
        void SetEndDate(MedicationSIG medicationSig, DateTime stopDate);
        void SetOverallStartStopDates(MedicationSIG medicationSig);
        /// <summary>
        /// Takes the quantity as text, returns whether it passes and adds any problems to the
        /// caller's list.
        /// </summary>
        bool ValidateTotalQuantity(string quantity, List<ValidationResult> validationResults);
        /// <summary>
        /// These getters each read one group of fields back out of an existing medication or visit
        /// medication for the given sig type.
        /// </summary>
        string GetAuthorCode(SigWriterType sigType, MedicationSIG medication);
        bool GetIncludeMonograph(SigWriterType sigType, DrugDto drugDto, RelVisitMedication relVisitMedication);
        bool GetIsAdministered(SigWriterType sigType, MedicationSIG medication);
        string GetMedicationConsentInfoHowDiscussed(SigWriterType sigType, DrugDto drugDto, MedicationSIG medication);
        string GetMedicationConsentInfoSymptom(SigWriterType sigType, DrugDto drugDto, MedicationSIG medication);
        AppService.Core.Models.Common.PharmacyDto GetPharmacyFromMedication(SigWriterType sigType, MedicationSIG medication);
        List<AppService.Core.Models.Patients.PatientProblemDiagnosisDto> GetProblemsFromMedication(MedicationSIG medication, SigWriterType sigType, bool includeProblems = true);
        ProcedureDto GetProcedureFromMedication(SigWriterType sigType, MedicationSIG medication);
        /// <summary>
        /// Nullable bool results here and below let null stand apart from an explicit false.
        /// </summary>
        bool? GetSendPriorAuthFromMedication(SigWriterType sigType, RelVisitMedication rvm);
        bool? GetSendIsSpecialtyFromMedication(SigWriterType sigType, RelVisitMedication rvm);
        DateTime? GetSpecialtySureScriptsDownloadDateTimeFromMedication(RelVisitMedication rvm);
        SigwriterResultsDto.InstructionDto GetInstructionFromMedication(SigWriterType sigType, MedicationSIG medication);
        /// <summary>
        /// refillQuantity is a nullable short, so null is a separate case from zero refills.
        /// </summary>
        void UpdateRefillQuantity(SigwriterResultsDto sigwriterResults, short? refillQuantity);
        /// <summary>
        /// Looks up a schedule override string for a medication id at a given pharmacy and patient.
        /// </summary>
        string GetRxScheduleOverride(ObjectContext oc, int medId, Guid pharmacyId, Guid patientId);
        /// <summary>
        /// Returns the total as a decimal, while ValidateTotalQuantity checks a string form.
        /// </summary>
        decimal GetTotalQuantity(SigwriterResultsDto sigwriterResults);
        /// <summary>
        /// Applies a list of problem diagnosis DTOs to the medication; problems are reported
        /// through the caller's list, since the method returns void.
        /// </summary>
        void ProcessProblemChanges(SigWriterType sigType, MedicationSIG medication, List<AppService.Core.Models.Patients.PatientProblemDiagnosisDto> Problems, List<ValidationResult> validationResults);

    }
}
