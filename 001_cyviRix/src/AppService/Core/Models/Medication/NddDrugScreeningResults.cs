using System.Collections.Generic;
using AppService.Core.Models.Common;

namespace AppService.Core.Models.Medication
{
    public class NddDrugScreeningResults
    {
        public class UserDefinedMedicationWarning
        {
            public string MedicationName { get; set; }
        }

        public class UserDefinedMedicationScreening
        {
            public NormalizedSeverityLevel OverallSeverityLevel { get; set; }
            public List<string> Warnings { get; set; }
        }

        public class UserDefinedAllergyWarning
        {
            public string AllergyName { get; set; }
        }

        public class UserDefinedAllergyScreening
        {
            public NormalizedSeverityLevel OverallSeverityLevel { get; set; }
            public List<string> Warnings { get; set; }
        }

        public class ProspectiveDrug
        {
            public bool IsUserDefined { get; set; }
            public string Name { get; set; }
        }

        public class PregnancyScreening
        {
            public List<AppService.Core.Models.Medication.NddDrugScreeningResults.PregnancyFinding> Findings { get; set; }
            public object OverallSeverity { get; set; }
        }

        public class PregnancyFinding
        {
            public string MedicationName { get; set; }
            public object Narrative { get; set; }
            public NddDrugScreeningResults.FindingSeverity Severity { get; set; }
        }

        public class PediatricScreening
        {
            public List<AppService.Core.Models.Medication.NddDrugScreeningResults.PediatricFinding> Findings { get; set; }
            public object OverallSeverity { get; set; }
        }

        public class PediatricFinding
        {
            public string MedicationName { get; set; }
            public object Narrative { get; set; }
            public NddDrugScreeningResults.FindingSeverity Severity { get; set; }
        }

        public class MedicalConditionScreening
        {
            public List<AppService.Core.Models.Medication.NddDrugScreeningResults.MedicalConditionFinding> Findings { get; set; }
            public object OverallSeverity { get; set; }
        }

        public class MedicalConditionFinding
        {
            public string DiseaseDescription { get; set; }
            public string FdbDescription { get; set; }
            public string MedicationName { get; set; }
            public NddDrugScreeningResults.FindingSeverity Severity { get; set; }
        }

        public class LactationScreening
        {
            public List<AppService.Core.Models.Medication.NddDrugScreeningResults.LactationFinding> Findings { get; set; }
            public object OverallSeverity { get; set; }
        }

        public class LactationFinding
        {
            public string Description { get; set; }
            public string EffectsOnInfant { get; set; }
            public string ExcretionPotential { get; set; }
            public string MedicationName { get; set; }
            public NddDrugScreeningResults.FindingSeverity Severity { get; set; }
            public string SeverityDescription { get; set; }
        }

        public class InteractionScreening
        {
            public List<AppService.Core.Models.Medication.NddDrugScreeningResults.InteractionFinding> Findings { get; set; }
            public object OverallSeverity { get; set; }
        }

        public class InteractionFinding
        {
            public string Description { get; set; }
            public List<string> Effects { get; set; }
            public string FirstMedicationName { get; set; }
            public string SecondMedicationName { get; set; }
            public bool Severity { get; set; }
        }

        public class GeriatricScreening
        {
            public List<AppService.Core.Models.Medication.NddDrugScreeningResults.GeriatricFinding> Findings { get; set; }
            public object OverallSeverity { get; set; }
        }

        public class GeriatricFinding
        {
            public List<string> DrugListNames { get; set; }
            public string MedicationName { get; set; }
            public object Narrative { get; set; }
            public NddDrugScreeningResults.FindingSeverity Severity { get; set; }
        }

        public enum FindingSeverity
        {
            Description,
            NormalizedSeverity,
            Severity,
            ShortDescription
        }

        public class DuplicateTherapyWarning
        {
            public string ClassDescription { get; set; }
            public string FirstMedicationName { get; set; }
            public string SecondMedicationName { get; set; }
        }

        public class DuplicateTherapyScreening
        {
            public NormalizedSeverityLevel OverallSeverityLevel { get; set; }
            public List<AppService.Core.Models.Medication.NddDrugScreeningResults.DuplicateTherapyWarning> Warnings { get; set; }
        }

        public class DuplicateIngredientWarning
        {
            public string FirstMedicationName { get; set; }
            public object IngredientList { get; set; }
            public int IngredientListCount { get; set; }
            public string SecondMedicationName { get; set; }
        }

        public class DuplicateIngredientScreening
        {
            public NormalizedSeverityLevel OverallSeverityLevel { get; set; }
            public List<AppService.Core.Models.Medication.NddDrugScreeningResults.DuplicateIngredientWarning> Warnings { get; set; }
        }

        public class AllergyWarning
        {
            public string AllergenName { get; set; }
            public object CrossSensitivity { get; set; }
            public object InactiveIngredient { get; set; }
            public object Ingredient { get; set; }
            public string MedicationName { get; set; }
            public object SpecificAllergenGroup { get; set; }
        }

        public class AllergyScreening
        {
        }

        public class ActXWarning
        {
            public object ExtendedSummary { get; set; }
            public string MedicationName { get; set; }
            public string Seriousness { get; set; }
            public string ShortSummary { get; set; }
        }

        public class ActXScreening
        {
            public NormalizedSeverityLevel OverallSeverityLevel { get; set; }
            public List<string> Warnings { get; set; }
        }

        public object ActXResult { get; set; }
        public NddDrugScreeningResults.UserDefinedAllergyScreening AllergyResult { get; set; }
        public string DisclaimerText { get; set; }
        public NddDrugScreeningResults.DuplicateIngredientScreening DuplicateIngredientResult { get; set; }
        public NddDrugScreeningResults.DuplicateTherapyScreening DuplicateTherapyResult { get; set; }
        public string Error { get; set; }
        public object GeriatricResult { get; set; }
        public object InteractionResult { get; set; }
        public object LactationResult { get; set; }
        public object MedicalConditionResult { get; set; }
        public int OverallSeverityLevel { get; set; }
        public object PediatricResult { get; set; }
        public string PlainTextResults { get; set; }
        public object PregnancyResult { get; set; }
        public object ProposedDrug { get; set; }
        public string Status { get; set; }
        public NddDrugScreeningResults.UserDefinedAllergyScreening UserDefinedAllergyResult { get; set; }
        public object UserDefinedMedicationResult { get; set; }
        public AssemblyVersionDto Version { get; set; }
    }
}
