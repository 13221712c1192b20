using AppService.Core.Models.Common;
using AppService.Core.Models.FND.VisitAssessment;
using AppService.Core.Models.FindControl;

namespace AppService.Core.Models.Medication
{
    public class NddDrugScreeningResults
    {
        public class UserDefinedMedicationWarning
        {
        }

        public class UserDefinedMedicationScreening
        {
        }

        public class UserDefinedAllergyWarning
        {
        }

        public class UserDefinedAllergyScreening
        {
        }

        public class ProspectiveDrug
        {
        }

        public class PregnancyScreening
        {
        }

        public class PregnancyFinding
        {
        }

        public class PediatricScreening
        {
        }

        public class PediatricFinding
        {
        }

        public class MedicalConditionScreening
        {
        }

        public class MedicalConditionFinding
        {
        }

        public class LactationScreening
        {
        }

        public class LactationFinding
        {
        }

        public class InteractionScreening
        {
        }

        public class InteractionFinding
        {
        }

        public class GeriatricScreening
        {
        }

        public class GeriatricFinding
        {
        }

        public enum FindingSeverity
        {
        }

        public class DuplicateTherapyWarning
        {
        }

        public class DuplicateTherapyScreening
        {
            public NormalizedSeverityLevel OverallSeverityLevel { get; set; }
        }

        public class DuplicateIngredientWarning
        {
        }

        public class DuplicateIngredientScreening
        {
            public NormalizedSeverityLevel OverallSeverityLevel { get; set; }
        }

        public class AllergyWarning
        {
        }

        public class AllergyScreening
        {
        }

        public class ActXWarning
        {
        }

        public class ActXScreening
        {
        }

        public object ActXResult { get; set; }
        public NddDrugScreeningResults.GeriatricScreening ActXScreening.GeriatricResult { get; set; }
        public NddDrugScreeningResults.InteractionScreening ActXScreening.InteractionResult { get; set; }
        public NddDrugScreeningResults.LactationScreening ActXScreening.LactationResult { get; set; }
        public NddDrugScreeningResults.MedicalConditionScreening ActXScreening.MedicalConditionResult { get; set; }
        public NddDrugScreeningResults.PediatricScreening ActXScreening.PediatricResult { get; set; }
        public NddDrugScreeningResults.PregnancyScreening ActXScreening.PregnancyResult { get; set; }
        public NddDrugScreeningResults.ProspectiveDrug ActXScreening.ProposedDrug { get; set; }
        public NddDrugScreeningResults.UserDefinedMedicationScreening ActXScreening.UserDefinedMedicationResult { get; set; }
        public AssessmentDeleteResultDto AllergyResult { get; set; }
        public string DisclaimerText { get; set; }
        public NddDrugScreeningResults.DuplicateIngredientScreening DuplicateIngredientResult { get; set; }
        public NddDrugScreeningResults.DuplicateTherapyScreening DuplicateTherapyResult { get; set; }
        public string Error { get; set; }
        public object GeriatricResult { get; set; }
        public object InteractionResult { get; set; }
        public string LactationFinding.EffectsOnInfant { get; set; }
        public string LactationFinding.ExcretionPotential { get; set; }
        public object LactationResult { get; set; }
        public object MedicalConditionResult { get; set; }
        public int OverallSeverityLevel { get; set; }
        public object PediatricResult { get; set; }
        public string PlainTextResults { get; set; }
        public object PregnancyResult { get; set; }
        public object ProposedDrug { get; set; }
        public string Status { get; set; }
        public UserDefinedControlDto UserDefinedAllergyResult { get; set; }
        public object UserDefinedMedicationResult { get; set; }
        public AssemblyVersionDto Version { get; set; }
    }
}
