/*
 * Holds a postal address as plain strings: two street lines, city, state, zip and country.
 */
namespace AppService.Core.Models.Common
{
    public class AddressDto
    {
        public string Address1 { get; set; }
        public string Address2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public string Country { get; set; }
    }
}
