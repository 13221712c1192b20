/*
 * Frequency list entry: DosesPerDay is an optional decimal while NumericValue is a string,
 * alongside name, notes, patient instructions, IDs and display order.
 */
using System;

namespace AppService.Core.Models.Lists.Medications
{
    public class MedicationFrequencyDto
    {
        public int DisplayOrder { get; set; }
        public decimal? DosesPerDay { get; set; }
        public string ExternalID { get; set; }
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public string NumericValue { get; set; }
        public string PatientInstructions { get; set; }
    }
}
