namespace Dralerex.Prescribe.Models.ServiceContracts.Eligibility
{
    /// <summary>
    /// An error with the patient's information that was sent to the        insurance
    /// healthplan for checking status.  The error indicates why the patient's
    /// insurance information could not be validated.
    /// </summary>
    public class EligibilityError
    {
        /// <summary>
        /// ID of the error.
        /// </summary>
        public long EligibilityErrorID { get; set; }

        /// <summary>
        /// The error code.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// The error message (i.e. "Group not found")
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Public ID of the eligibility response associated with this error.
        /// </summary>
        public long EligibilityID { get; set; }

        /// <summary>
        /// ID of the eligibility request associated with this error.
        /// </summary>
        public long EligibilityRequestID { get; set; }

        /// <summary>
        /// Control number of the patients making up the eligibility request.
        /// </summary>
        public string ControlNumber { get; set; }
    }
}
