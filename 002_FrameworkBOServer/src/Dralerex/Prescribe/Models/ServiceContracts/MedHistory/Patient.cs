/*
 * Outgoing patient for a medication history request, validated through data annotations. External
 * ID, last and first names and birth date are required. Name and address strings have length caps,
 * and the email and postal-code checks use the project's own attributes. A primary phone and up to
 * five alternates are held as separate Phone objects.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Dralerex.Prescribe.Models.Attributes;

namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
    /// <summary>
    /// Object model representing a Patient (member) with the external
    /// facing (WS2015) laywer.
    /// </summary>
    public class Patient
    {
        [Required]
        [MaxLength(50)]
        public string ExternalID { get; set; }
        
        [Required]
        [MaxLength(35)]
        public string LastName { get; set; }
        
        [Required]
        [MaxLength(35)]
        public string FirstName { get; set; }

        [MaxLength(35)]
        public string MiddleName { get; set; }

        [MaxLength(10)]
        public string Prefix { get; set; }

        [MaxLength(10)]
        public string Suffix { get; set; }
        
        [Required]
        public DateTime DateOfBirth { get; set; }
        
        public Gender Gender { get; set; }
        
        [Email]
        public string EmailAddress { get; set; }
        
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
        /// A minimum and maximum of 4 make a non-null ZIP+4 exactly four characters; a null value
        /// passes both checks.
        /// </summary>
        [MinLength(4)]
        [MaxLength(4)]
        public string AddressZipPlusFour { get; set; }
        
        /// <summary>
        /// Phone declares Number as required, but any of these six phones may itself be left null.
        /// </summary>
        public Phone Phone { get; set; }
        
        public Phone AltPhone1 { get; set; }
        
        public Phone AltPhone2 { get; set; }
        
        public Phone AltPhone3 { get; set; }
        
        public Phone AltPhone4 { get; set; }
        
        public Phone AltPhone5 { get; set; }
    }
}
