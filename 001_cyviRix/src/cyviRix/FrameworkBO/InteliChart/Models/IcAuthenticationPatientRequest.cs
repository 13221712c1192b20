using System;

namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// Request for a patient sign-in check, keyed by an existing person id.
    /// </summary>
    public class IcAuthenticationPatientRequest:IcOnDemandRequest
    {
        /// <summary>
        /// This is the Guid that was already captured  inside MFPerson Table.
        /// </summary>
        public Guid PersonId { get; set; }
    }
}
