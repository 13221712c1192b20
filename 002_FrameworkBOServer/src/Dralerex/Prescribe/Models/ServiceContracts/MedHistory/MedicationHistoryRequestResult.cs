using System;

namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
    /// <summary>
    /// Result of a medication history request. This result means that
    /// the request for medication history is being processed by the
    /// med history service and is not yet the medication history itself.
    /// </summary>
    public class MedicationHistoryRequestResult
    {
        /// <summary>
        /// Medication History Request Identifier
        /// </summary>
        public long? Id { get; set; }

        /// <summary>
        /// ErrorMessage is set when the request was not accepted, and Id may be null in that case.
        /// </summary>
        public string ErrorMessage { get; set; }

        public DateTime? DateRequested { get; set; }
    }
}
