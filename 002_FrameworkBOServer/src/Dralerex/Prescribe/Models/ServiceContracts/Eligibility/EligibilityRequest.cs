using System.ComponentModel.DataAnnotations;

namespace Dralerex.Prescribe.Models.ServiceContracts.Eligibility
{
    /// <summary>
    /// A request to retrieve eligibility information.
    /// </summary>
    public class EligibilityRequest
    {
        /// <summary>
        /// The ID of the eligibility request. If this is not supplied by the client,
        /// this value will be populated by the ID of the EligibilityRequest after it
        /// has been stored in the database.
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// The ID of the customer requesting eligibility information
        /// </summary>
        [Required]
        public int CustomerID { get; set; }

        /// <summary>
        /// The patient whose eligibility information is being requested.
        /// </summary>
        [Required]
        public Subscriber Patient { get; set; }

        /// <summary>
        /// The provider or practice associated with the prescriber(s) 
        /// data had been requested.
        /// </summary>
        [Required]
        public Provider Provider { get; set; }

        /// <summary>
        /// When set to <c>true</c>, includes the raw request and response messages as part
        /// of the eligibility response.  The raw request and response messages are stored on
        /// the EligibilityResponse model returned as part of the EligibilityResponse model.
        /// Raw messages are not necessarily stored in the database - it's possible that
        /// this only offers a mechanism to transmit the raw messages to the client.
        /// </summary>
        public bool IncludeRawResponse { get; set; }
    }
}
