/*
 * Address received in medication-history data, with a nullable state abbreviation and uncapped
 * free-text fields.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory.Inbound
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
