/*
 * Address for eligibility requests whose strings are length-capped for validation. State holds at
 * most two characters, and a null value passes every MaxLength check.
 */
using System.ComponentModel.DataAnnotations;

namespace Dralerex.Prescribe.Models.ServiceContracts.Eligibility
{
    public class Address
    {
        [MaxLength(55)]
        public string AddressLine1 { get; set; }
        
        [MaxLength(55)]
        public string AddressLine2 { get; set; }
        
        [MaxLength(30)]
        public string City { get; set; }
        
        [MaxLength(2)]
        public string State { get; set; }
        
        [MaxLength(15)]
        public string ZipCode { get; set; }
    }
}
