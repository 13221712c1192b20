using System;

namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// Carries the ids needed to check a patient's portal sign-in. Vendor ids are Guids here, while
    /// account ids stay as strings.
    /// </summary>
    public class IcPatientAccountAuthenticationDto
    {
        /// <summary>
        /// This is the vendor's identifier for this person.
        /// </summary>
        public Guid VendorPersonId { get; set; }


        /// <summary>
        /// This is the account ID for the individual patient account that was first presented.
        /// </summary>
        public string SelfRegisteredAccountId { get; set; }


        /// <summary>
        /// [OPTIONAL] This is the parent account if the patient had provided a parent account. If there's no parent account, this will be null.
        /// </summary>
        public string ParentAccountId { get; set; }


        /// <summary>
        /// This is the vendor's unique identifier of the user account that is designated as the Practice attribution
        /// for this transaction. 
        /// </summary>
        public Guid VendorUserId { get; set; }
    }
}
