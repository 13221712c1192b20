/*
 * One dosing suggestion: action, frequency and units as list DTOs, a description, start and end
 * text, quantity, PRN reason, an optional Duration, and a set of Post fields.
 */
using AppService.Core.Models.Lists.Medications;

namespace AppService.Core.Models.Medication.DosingConditionDto
{
    public class DosingSuggestionDto
    {
        public MedicationActionDto Action { get; set; }
        public string Description { get; set; }
        public int? Duration { get; set; }
        public string EndText { get; set; }
        public MedicationFrequencyDto Frequency { get; set; }
        /// <summary>
        /// The Post fields mix types: action, dosage, PRN and route are object, while frequency and
        /// units are strings.
        /// </summary>
        public object PostAction { get; set; }
        public object PostDosage { get; set; }
        public string PostFrequency { get; set; }
        public object PostPrn { get; set; }
        public object PostRoute { get; set; }
        public string PostUnits { get; set; }
        public bool PrescribeAsNeeded { get; set; }
        public string PrnReason { get; set; }
        public string Quantity { get; set; }
        public string StartText { get; set; }
        public MedicationUnitDto Units { get; set; }
    }
}
