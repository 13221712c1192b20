/*
 * Directory record of a prescriber within a customer and organization. It holds identifiers, EPCS
 * settings, service level, name, address, contact details and identity-proofing state. Validation
 * requires the three IDs, ServiceLevel and non-blank first and last names; every other field is
 * optional. The nullable enum fields stay null when unset rather than taking the enum's first
 * member.
 */
using System.ComponentModel.DataAnnotations;

namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
    public class Prescriber
    {
        [Required]
        public int ID { get; set; }
        
        [Required]
        public int CustomerID { get; set; }
        
        [Required]
        public int OrganizationID { get; set; }
        
        public string ExternalID { get; set; }
        
        public string ExternalLocationID { get; set; }
        
        public string SPI { get; set; }

        public string NPI { get; set; }

        /// <summary>
        /// IsEPCSAllowed is a plain bool and EPCSStatus is a separate nullable status, so the two
        /// are stored independently and neither is derived from the other here.
        /// </summary>
        public bool IsEPCSAllowed { get; set; }
        
        public DrFirstPrescriberStatus? EPCSStatus { get; set; }
        
        [Required]
        public ServiceLevel ServiceLevel { get; set; }
        
        public string DEA { get; set; }
        
        [Required]
        public string FirstName { get; set; }
        
        [Required]
        public string LastName { get; set; }
        
        public string MiddleName { get; set; }
        
        public string PrefixName { get; set; }
        
        public string SuffixName { get; set; }
        
        public string AddressLine1 { get; set; }
        
        public string AddressLine2 { get; set; }
        
        public string City { get; set; }
        
        public string State { get; set; }
        
        public string Zip { get; set; }
        
        public string PhonePrimary { get; set; }
        
        public string Fax { get; set; }
        
        public string Email { get; set; }
        
        public string DexDirectAddress { get; set; }
        
        /// <summary>
        /// Up to five alternate numbers, each paired by suffix with a nullable phone type; a number
        /// can be set while its type stays null.
        /// </summary>
        public string PhoneAlt1 { get; set; }
        
        public PhoneType? Alt1PhoneTypeID { get; set; }
        
        public string PhoneAlt2 { get; set; }
        
        public PhoneType? Alt2PhoneTypeID { get; set; }
        
        public string PhoneAlt3 { get; set; }
        
        public PhoneType? Alt3PhoneTypeID { get; set; }
        
        public string PhoneAlt4 { get; set; }
        
        public PhoneType? Alt4PhoneTypeID { get; set; }
        
        public string PhoneAlt5 { get; set; }
        
        public PhoneType? Alt5PhoneTypeID { get; set; }
        
        public string MedicalLicenseNumber { get; set; }
        
        public string MedicalLicenseState { get; set; }
        
        /// <summary>
        /// Level of assurance, invite date and InfinID status are all nullable, so each can be left
        /// unset independently of the others.
        /// </summary>
        public LoaLevel? LoaLevel { get; set; }
        
        public System.DateTime? IdpInviteDate { get; set; }
        
        public InfinIDStatus? InfinIDStatus { get; set; }
        
        /// <summary>
        /// Whether or not the prescriber can be sent an SMS, such as during
        /// the identify proofing process (for EPCS).
        /// </summary>
        public bool IsSMSDisabled { get; set; }
    }
}
