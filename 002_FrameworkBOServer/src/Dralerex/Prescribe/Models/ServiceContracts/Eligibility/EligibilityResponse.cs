/*
 * Result of an eligibility request. It carries the returned eligibility records and any errors,
 * optional raw request and response text, and the request, success and failure times. It also
 * holds identifying details for the patient, the provider's NPI and the customer.
 */
using System;
using System.Collections.Generic;

namespace Dralerex.Prescribe.Models.ServiceContracts.Eligibility
{
    /// <summary>
    /// Response of a request to retrieve eligibility information.
    /// </summary>
    public class EligibilityResponse
    {
        /// <summary>
        /// Both lists start empty so callers can add to them without a null check, though the
        /// public setters still allow null to be assigned.
        /// </summary>
        public EligibilityResponse()
        {
            Eligibilities = new List<Eligibility>();
            EligibilityErrors = new List<EligibilityError>();
        }

        public long EligibilityRequestID { get; set; }
        public List<Eligibility> Eligibilities { get; set; }
        public List<EligibilityError> EligibilityErrors { get; set; }
        public string RawResponse { get; set; }
        public string RawRequest { get; set; }
        public DateTime? DateRequested { get; set; }
        public DateTime? DateSucceeded { get; set; }
        public DateTime? DateFailed { get; set; }
        public string NPI { get; set; }
        public string PatientExternalID { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public int? CustomerID { get; set; }
        public string ControlNumber { get; set; }
    }
}
