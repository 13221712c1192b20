/*
 * Sets up AutoMapper maps from Address and ViewPharmacy to AddressDto. It also offers static
 * helpers that turn a blank address into null and copy address fields into a new AddressDto by
 * hand.
 */
using AppService.Core.Models.Common;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers
{
    public class AddressMapper : Profile
    {
        public AddressMapper()
        {
            CreateMap<Address, AddressDto>();
            CreateMap<ViewPharmacy, AddressDto>();
                
        }

        public static Address CheckForEmptyAddress(Address source)
        {
            // Both strings are joined before the test, so the address counts as empty only when
            // both are null, empty or whitespace.
            if (source != null && !string.IsNullOrWhiteSpace(source.AddressString + source.CityStateZipString))
            {
                return source;
            }
            return null;
        }

        public static AddressDto MapAddressToAddressDto(Address source)
        {
            if (source == null)
            {
                return null;
            }

            AddressDto address = new AddressDto()
            {
                Address1 = source.Address1,
                Address2 = source.Address2,
                City = source.City,
                State = source.State,
                Zip = source.Zip,
                Country = source.Country,
            };

            return address;
        }
    }

}
