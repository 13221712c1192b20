/*
 * Medication-history address where State is a nullable state-abbreviation enum and no string
 * length is capped.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
    public class Address
    {
        public string AddressLine1 { get; set; }
        
        public string AddressLine2 { get; set; }
        
        public string City { get; set; }
        
        public StateAbbr? State { get; set; }
        
        public string ZipCode { get; set; }
    }
}
