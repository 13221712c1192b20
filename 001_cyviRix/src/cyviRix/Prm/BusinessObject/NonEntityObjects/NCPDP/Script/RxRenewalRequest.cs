namespace cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script
{
    /// <summary>The body of a pharmacy renewal (refill) request (RxRenewalRequest).</summary>
    public class RxRenewalRequest
    {
        /// <summary>How many times the pharmacy has asked for this renewal before.</summary>
        public string FollowUpRequest { get; set; }
        public string Note { get; set; }
        /// <summary>The kind of request the pharmacy sent (e.g. a renewal for a controlled substance).</summary>
        public string RequestType { get; set; }
        public RxPatient Patient { get; set; }
        public RxProvider Prescriber { get; set; }
        public RxProvider Supervisor { get; set; }
        public RxMedication MedicationPrescribed { get; set; }
        public RxMedication MedicationDispensed { get; set; }

        public string GetRefillRequestType() { return RequestType; }
        public string GetRefillRequestNote() { return Note; }
    }
}
