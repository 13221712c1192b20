/*
 * Person on an eligibility record, used both as subscriber and as patient. Identity, gender, birth
 * date and address are required.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dralerex.Prescribe.Models.ServiceContracts.Eligibility
{
    public class Subscriber
    {
        [Required]
        [MaxLength(50)]
        public string ExternalID { get; set; }
        
        [MaxLength(9)]
        public string SocialSecurityNumber { get; set; }
        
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
        
        /// <summary>
        /// EnumDataType rejects integer values that are not defined members of Gender.
        /// </summary>
        [Required]
        [EnumDataType(typeof(Gender))]
        public Gender Gender { get; set; }
        
        /// <summary>
        /// Declared nullable so that an absent birth date stays null, which Required then rejects.
        /// </summary>
        [Required]
        public DateTime? DateOfBirth { get; set; }
        
        [Required]
        public Address Address { get; set; }
    }
}
