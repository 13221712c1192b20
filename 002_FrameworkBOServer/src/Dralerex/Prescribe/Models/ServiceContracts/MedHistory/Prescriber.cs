/*
 * Outgoing prescriber for a medication history request. No field is marked Required, so validation
 * only limits lengths and applies the project's email, postal-code and phone-number attributes to
 * fields that are set. The main phone and fax are plain strings, while up to five alternates are
 * Phone objects that carry their own type.
 */
using System.ComponentModel.DataAnnotations;
using Dralerex.Prescribe.Models.Attributes;

namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
    public class Prescriber
    {
        [MaxLength(50)]
        public string ExternalID { get; set; }

        /// <summary>
        /// At most ten characters; unlike the eligibility provider's NPI, no minimum length is
        /// enforced.
        /// </summary>
        [MaxLength(10)]
        public string NPI { get; set; }
        
        [MaxLength(35)]
        public string FirstName { get; set; }
        
        [MaxLength(35)]
        public string MiddleName { get; set; }
        
        [MaxLength(35)]
        public string LastName { get; set; }
        
        [Email]
        public string EmailAddress { get; set; }
        
        [Email]
        public string DexDirectAddress { get; set; }
        
        [MaxLength(10)]
        public string Prefix { get; set; }
        
        [MaxLength(10)]
        public string Suffix { get; set; }
        
        [MaxLength(40)]
        public string AddressLine1 { get; set; }
        
        [MaxLength(35)]
        public string AddressLine2 { get; set; }
        
        [MaxLength(35)]
        public string AddressCity { get; set; }
        
        public StateAbbr? AddressState { get; set; }
        
        [PostalCode]
        public string AddressZipCode { get; set; }

        /// <summary>
        /// A non-null ZIP+4 must be exactly four characters, since both the minimum and maximum
        /// length are 4.
        /// </summary>
        [MinLength(4)]
        [MaxLength(4)]
        public string AddressZipPlusFour { get; set; }
        
        [PhoneNumber]
        public string Phone { get; set; }
        
        [PhoneNumber]
        public string Fax { get; set; }
        public Phone AltPhone1 { get; set; }
        public Phone AltPhone2 { get; set; }
        public Phone AltPhone3 { get; set; }
        public Phone AltPhone4 { get; set; }
        public Phone AltPhone5 { get; set; }
        
        [MaxLength(70)]
        public string FacilityName { get; set; }
        
        [MaxLength(30)]
        public string DEANumber { get; set; }
        
        [MaxLength(9)]
        public string NADEAN { get; set; }
    }
}
