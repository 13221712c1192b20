/*
 * Holds one medication entry: the drug with its form, strength units and quantity per action, how
 * it is given, its frequency and duration, instructions, a confidence level, an action and a
 * processed dosing suggestion.
 */
using AppService.Core.Models.Lists.Medications;
using AppService.Core.Models.Medication.DosingConditionDto;

namespace AppService.Core.Models.ValvivexAI
{
    public class MedicationsDto
    {
        public string AdministrationMethod { get; set; }
        public string ConfidenceLevel { get; set; }
        /// <summary>
        /// Null when no duration is given, which a plain int could not tell apart from zero days.
        /// </summary>
        public int? Days { get; set; }
        public string DrugForm { get; set; }
        public string DrugName { get; set; }
        public string Frequency { get; set; }
        public string FrequencyAbbreviation { get; set; }
        public string Instructions { get; set; }
        public MedicationAction MedicationAction { get; set; }
        public bool PrescribeAsNeeded { get; set; }
        public DosingSuggestionDto ProcessedDosingSuggestion { get; set; }
        public string QuantityPerAction { get; set; }
        public string RelPatientMedId { get; set; }
        public string StrengthUnits { get; set; }
    }
}
