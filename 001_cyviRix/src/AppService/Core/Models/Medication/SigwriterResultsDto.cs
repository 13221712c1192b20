using System;
using System.Collections.Generic;
using AppService.Core.Models.Lists;
using AppService.Core.Models.Lists.Medications;

namespace AppService.Core.Models.Medication
{
    public class SigwriterResultsDto
    {
        public class VariableDosingDto
        {
            public List<string> CalculationErrors { get; set; }
        }

        public class InstructionDto
        {
        }

        public DateTime? AdministeredDateTime { get; set; }
        public string AuthorCode { get; set; }
        public bool BrandMedicallyNecessary { get; set; }
        public MedicationCategoryDto Category { get; set; }
        public bool DispenseAsWritten { get; set; }
        public DrugPatientConsentQueryDto Drug { get; set; }
        public object DrugWaste { get; set; }
        public string ExpirationDate { get; set; }
        public object FormularyResults { get; set; }
        public bool FromDesktop { get; set; }
        public bool IncludeMonograph { get; set; }
        public object Initials { get; set; }
        public object Instruction { get; set; }
        public DateTime InstructionDto.AdministeredDateTime { get; set; }
        public int? InstructionDto.Days { get; set; }
        public AppService.Core.Models.Lists.Medications.MedicationUnitDto InstructionDto.DosageUnit { get; set; }
        public DrugDto InstructionDto.Drug { get; set; }
        public string InstructionDto.Initials { get; set; }
        public int InstructionDto.LotNumber { get; set; }
        public AppService.Core.Models.Common.ProviderDto InstructionDto.Prescriber { get; set; }
        public string InstructionDto.RefillQuantity { get; set; }
        public string InstructionDto.ScreeningResult { get; set; }
        public bool IsAdministered { get; set; }
        public bool IsHighRiskMedication { get; set; }
        public bool IsMaintenanclanleRiation { get; set; }
        public bool IsPrn { get; set; }
        public bool IsSampleGiven { get; set; }
        public string LotNumber { get; set; }
        public string MedicationConsentInfoHowDiscussed { get; set; }
        public string MedicationConsentInfoSymptom { get; set; }
        public MedicationFundingSourceDto MedicationFundingSource { get; set; }
        public MedicationManufacturerDto MedicationManufacturer { get; set; }
        public Guid MedicationSigUid { get; set; }
        public MedicationSiteDto MedicationSite { get; set; }
        public PatienteRxElgibilityDto PatienteRxEligibility { get; set; }
        public VisitMedicationItem.PharmacyItem Pharmacy { get; set; }
        public MedicationCategoryDto Prescriber { get; set; }
        public Guid PreviousMedicationSigUid { get; set; }
        public MedicationPrnReasonDto PrnReason { get; set; }
        public List<AppService.Core.Models.Patients.PatientProblemDiagnosisDto> Problems { get; set; }
        public ProcedureDto Procedure { get; set; }
        public int? RefillQuantity { get; set; }
        public Guid? RelVisitMedicationId { get; set; }
        public int? RepeatSigCount { get; set; }
        public MedicationRouteDto Route { get; set; }
        public object ScreeningOverride { get; set; }
        public object ScreeningResult { get; set; }
        public bool SendIsSpecialty { get; set; }
        public bool SendPriorAuth { get; set; }
        public DateTime? SpecialtySureScriptsDownloadDateTime { get; set; }
        public UnitOfMeasureDto UnitOfMeasure { get; set; }
        public SigwriterResultsDto.VariableDosingDto VariableDosing { get; set; }
        public decimal? VariableDosingDto.DefaultMaximumDoseQuantity { get; set; }
        public Guid? VariableDosingDto.VariableDosingTypeId { get; set; }
    }
}
