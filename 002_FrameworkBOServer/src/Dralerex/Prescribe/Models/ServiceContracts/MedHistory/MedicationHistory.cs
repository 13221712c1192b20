using System;
using System.Collections.Generic;
using Dralerex.Prescribe.Models.ServiceContracts.MedHistory.Inbound;

namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
    /// <summary>
    /// Represents the response to a <c>MedicationHistoryRequest</c>.  The response will either
    /// indicate an error message contained in ErrorMessage, or will return one or more
    /// MedicationDispensed containing information about drugs dispensed to the patient.
    /// </summary>
    public class MedicationHistory
    {
        /// <summary>
        /// Id of the store or location providing the drug history.
        /// </summary>
        public int CustomerId { get; set; }

        /// <summary>
        /// Any error messages returned from the drug history service.
        /// </summary>
        public string ErrorMessage { get; set; }
        
        /// <summary>
        /// List of medication dispensed records for the patient.
        /// </summary>
        public List<MedicationDispensed> MedicationsDispensed { get; set; }

        /// <summary>
        /// Medication History Request Id
        /// </summary>
        public long RequestId { get; set; }

        /// <summary>
        /// Status of the med history request.
        /// </summary>
        public MedHistoryStatus Status { get; set; }

        /// <summary>
        /// Start date for medication history search.
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// End date for medication history search.
        /// </summary>
        public DateTime EndDate { get; set; }
        
        /// <summary>
        /// Date and time of request for medication history from client.
        /// </summary>
        public DateTimeOffset DateRequested { get; set; }
    }
}
