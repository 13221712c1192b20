using System;

namespace AppService.Core.Models.Common
{
    /// <summary>
    /// Master pharmacy record with its clearinghouse settings, address and contact numbers.
    /// </summary>
    public class MasterPharmacyDto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
        /// <summary>
        /// The clearinghouse id may be null when no clearinghouse is linked. In that case
        /// PharmacyClearinghouse can also be absent.
        /// </summary>
        public Guid? PharmacyClearinghouseUid { get; set; }
        /// <summary>
        /// Gets or sets the Service Level Code.
        /// </summary>
        public int? ServiceLevelCode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is fax only.
        /// </summary>
        /// <value><c>true</c> if this is fax only; otherwise, <c>false</c>.</value>
        public bool IsFaxOnly { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this pharmacy is epcs enabled.
        /// </summary>
        /// <value><c>true</c> if this is pharmacy is epcs enabled; otherwise, <c>false</c>.</value>
        public bool IsEpcsPharmacy { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this [pharmacy clearinghouse inactivate fax only].
        /// </summary>
        /// <value><c>true</c> if [pharmacy clearinghouse inactivate fax only]; otherwise, <c>false</c>.</value>
        public bool PharmacyClearinghouseInactivateFaxOnly { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this [pharmacy clearinghouse inactive].
        /// </summary>
        /// <value><c>true</c> if [pharmacy clearinghouse inactive]; otherwise, <c>false</c>.</value>
        public bool PharmacyClearinghouseInactive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [mail order].
        /// </summary>
        /// <value><c>true</c> if [mail order]; otherwise, <c>false</c>.</value>
        public bool MailOrderEnabled { get; set; }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>The address.</value>
        public AddressDto Address { get; set; }
        /// <summary>
        /// Inactive and ConfiguredForEPrescribing are separate flags, so a pharmacy can be active
        /// but not set up for electronic prescribing.
        /// </summary>
        public bool Inactive { get; set; }
        public bool ConfiguredForEPrescribing { get; set; }
        public PharmacyClearinghouseDto PharmacyClearinghouse { get; set; }
        public string NPI { get; set; }

        /// <summary>
        /// Up to three phone numbers. Any of them may be null.
        /// </summary>
        public PhoneNumberDto Phone1 { get; set; }
        public PhoneNumberDto Phone2 { get; set; }
        public PhoneNumberDto Phone3 { get; set; }

        public string Email { get; set; }
        public string CrossStreet { get; set; }
        public bool IsMailOrder { get; set; }
        public int SigDirectionsMaxLength { get; set; }
    }
}
