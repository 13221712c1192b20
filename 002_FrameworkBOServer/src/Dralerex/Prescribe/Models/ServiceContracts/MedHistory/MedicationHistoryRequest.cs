namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
    /// <summary>
    /// A request for medication history for a patient for a prescriber.
    /// </summary>
    public class MedicationHistoryRequest
    {
        /// <summary>
        /// Neither member is marked Required, so null checks fall to the service.
        /// </summary>
        public Patient Patient { get; set; }

        public Prescriber Prescriber { get; set; }
    }
}
