/*
 * Holds one medication sig: the drug, a structured instruction, optional age-based dosing, and the
 * surrounding prescription, pharmacy, prescriber, screening and administration details.
 * InstructionDto breaks the sig into action, dose quantity, unit and frequency, with free text
 * after each of these and after the PRN and route parts, plus StartText and EndText around the
 * whole. VariableDosingDto gives default quantities for an age span, and its list of
 * VariableDosingOverrideDto entries supplies other quantities for their own spans. Nothing here
 * initializes the nested objects or lists, so they start null.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.Common;
using AppService.Core.Models.Lists;
using AppService.Core.Models.Lists.Medications;
using AppService.Core.Models.Patients;

namespace AppService.Core.Models.Medication
{
    public class SigwriterResultsDto
    {
        /// <summary>
        /// The default dose quantity is an int while the default maximum is a decimal, so only the
        /// maximum can hold a fraction such as 2.5; CalculationErrors collects messages as plain
        /// strings.
        /// </summary>
        public class VariableDosingDto
        {
            public List<string> CalculationErrors { get; set; }
            public int? DefaultDosingQuantity { get; set; }
            public decimal? DefaultMaximumDoseQuantity { get; set; }
            public int MaxAgeInDays { get; set; }
            public int MinAgeInDays { get; set; }
            public List<VariableDosingOverrideDto> Overrides { get; set; }
            public Guid? VariableDosingTypeId { get; set; }
        }

        /// <summary>The dose and maximum dose for patients of an age range (in days, inclusive).</summary>
        public class VariableDosingOverrideDto
        {
            public int MinAgeInDays { get; set; }
            public int MaxAgeInDays { get; set; }
            /// <summary>
            /// Both quantities are nullable, so an override may set just one of them.
            /// </summary>
            public int? OverrideDosingQuantity { get; set; }
            public decimal? OverrideMaximumDoseQuantity { get; set; }
        }

        /// <summary>
        /// DosageQuantity and TotalQuantity are strings rather than numbers and are not parsed
        /// here.
        /// </summary>
        public class InstructionDto
        {
            public MedicationActionDto Action { get; set; }
            /// <summary>
            /// Days sits beside StartDate and StopDate, and nothing here derives one from the
            /// others; for example, setting 10 days with a start date does not fill StopDate.
            /// </summary>
            public int? Days { get; set; }
            public string DosageQuantity { get; set; }
            public MedicationUnitDto DosageUnit { get; set; }
            public string EndText { get; set; }
            public MedicationFrequencyDto Frequency { get; set; }
            public string InternalNote { get; set; }
            public string PharmacyInstructions { get; set; }
            public string PostActionText { get; set; }
            public string PostDosageQuantityText { get; set; }
            public string PostDosageUnitText { get; set; }
            public string PostFrequencyText { get; set; }
            public string PostPrnText { get; set; }
            public string PostRouteText { get; set; }
            public DateTime? StartDate { get; set; }
            public string StartText { get; set; }
            public DateTime? StopDate { get; set; }
            public string TotalQuantity { get; set; }
        }

        /// <summary>
        /// IsAdministered and AdministeredDateTime are set independently, as are LotNumber,
        /// ExpirationDate, MedicationSite and MedicationManufacturer.
        /// </summary>
        public DateTime? AdministeredDateTime { get; set; }
        public string AuthorCode { get; set; }
        public bool BrandMedicallyNecessary { get; set; }
        public MedicationCategoryDto Category { get; set; }
        public bool DispenseAsWritten { get; set; }
        public DrugDto Drug { get; set; }
        public string DrugWaste { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public AppService.Core.Models.Surescripts.FormularyDetailsDto FormularyResults { get; set; }
        public bool FromDesktop { get; set; }
        public bool IncludeMonograph { get; set; }
        public string Initials { get; set; }
        public SigwriterResultsDto.InstructionDto Instruction { get; set; }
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
        /// <summary>
        /// MedicationSigUid and PreviousMedicationSigUid are non-nullable Guids, while
        /// RelVisitMedicationId is nullable, so only the latter can be absent.
        /// </summary>
        public Guid MedicationSigUid { get; set; }
        public MedicationSiteDto MedicationSite { get; set; }
        public PatienteRxElgibilityDto PatienteRxEligibility { get; set; }
        public PharmacyDto Pharmacy { get; set; }
        public ProviderDto Prescriber { get; set; }
        public Guid PreviousMedicationSigUid { get; set; }
        public MedicationPrnReasonDto PrnReason { get; set; }
        public List<PatientProblemDiagnosisDto> Problems { get; set; }
        public ProcedureDto Procedure { get; set; }
        /// <summary>
        /// RefillQuantity and RepeatSigCount are nullable ints, unlike Instruction.TotalQuantity,
        /// which is a string.
        /// </summary>
        public int? RefillQuantity { get; set; }
        public Guid? RelVisitMedicationId { get; set; }
        public int? RepeatSigCount { get; set; }
        public MedicationRouteDto Route { get; set; }
        /// <summary>
        /// ScreeningOverride and ScreeningResult are plain strings, not the structured
        /// NddDrugScreeningResults type.
        /// </summary>
        public string ScreeningOverride { get; set; }
        public string ScreeningResult { get; set; }
        public bool SendIsSpecialty { get; set; }
        public bool SendPriorAuth { get; set; }
        public DateTime? SpecialtySureScriptsDownloadDateTime { get; set; }
        public UnitOfMeasureDto UnitOfMeasure { get; set; }
        public SigwriterResultsDto.VariableDosingDto VariableDosing { get; set; }
    }
}
