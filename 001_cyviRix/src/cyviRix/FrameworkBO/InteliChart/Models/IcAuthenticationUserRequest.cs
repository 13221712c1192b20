using System;

namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// Request for a user sign-in check, keyed by an existing user id.
    /// </summary>
    public class IcAuthenticationUserRequest : IcOnDemandRequest
    {
        /// <summary>
        /// This is the Guid that was already captured  inside MFUser table.
        /// </summary>
        public Guid UserId { get; set; }
    }
}
