/*
 * Provider sent with an eligibility request. External ID, first and last name, address and NPI are
 * required, and the name fields have length caps.
 */
using System.ComponentModel.DataAnnotations;

namespace Dralerex.Prescribe.Models.ServiceContracts.Eligibility
{
    public class Provider
    {
        [Required]
        [MaxLength(50)]
        public string ExternalID { get; set; }
        
        [Required]
        [MaxLength(35)]
        public string FirstName { get; set; }
        
        [Required]
        [MaxLength(60)]
        public string LastName { get; set; }
        
        [MaxLength(35)]
        public string MiddleName { get; set; }
        
        [MaxLength(10)]
        public string Suffix { get; set; }
        
        [Required]
        public Address Address { get; set; }
        
        /// <summary>
        /// MinLength and MaxLength of 10 together force a non-null NPI to be exactly ten
        /// characters; for example, a nine-character value fails.
        /// </summary>
        [Required]
        [MinLength(10)]
        [MaxLength(10)]
        public string NPI { get; set; }
    }
}
