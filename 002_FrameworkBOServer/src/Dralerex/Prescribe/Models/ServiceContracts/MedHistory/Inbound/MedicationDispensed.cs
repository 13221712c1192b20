namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory.Inbound
{
    /// <summary>
    /// Represents dispensed medication information returned from a MedicationHistoryRequest.
    /// </summary>
    public class MedicationDispensed
    {
        /// <summary>
        /// Holds one dispensed record, linking the medication, the patient, the pharmacy, the
        /// prescriber and where the record came from.
        /// </summary>
        public Medication Medication { get; set; }

        public Patient Patient { get; set; }

        public Pharmacy Pharmacy { get; set; }

        public Prescriber Prescriber { get; set; }

        public HistorySource Source { get; set; }
    }
}
