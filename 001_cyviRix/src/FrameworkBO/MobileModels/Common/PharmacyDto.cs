using System;

namespace AppService.Core.Models.Common
{
    /// <summary>
    /// Pharmacy as offered for a prescription. The master record holds the shared details.
    /// </summary>
    public class PharmacyDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public AddressDto Address { get; set; }
        public PhoneNumberDto Phone { get; set; }
        public PhoneNumberDto Phone1 { get; set; }
        public PhoneNumberDto Phone2 { get; set; }
        public PhoneNumberDto Phone3 { get; set; }

        /// <summary>
        /// PharmacyId and MasterPharmacy.Id are separate fields and are not kept in sync here.
        /// </summary>
        public MasterPharmacyDto MasterPharmacy { get; set; }
        public Guid PharmacyId { get; set; }

        /// <summary>
        /// Gets or sets if pharmacy is selected for prescription.
        /// </summary>
        public bool SelectedPharmacy { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Pharmacy"/> is inactive.
        /// </summary>
        /// <value><c> true </c> if inactive; otherwise, <c> false </c>.</value>
        public bool Inactive { get; set; }
        public bool IsMailOrder { get; set; }
    }
}
