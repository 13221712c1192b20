/*
 * Registers an AutoMapper map between Address and its find-control DTO in both directions, leaving
 * ZipUid unset.
 */
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers.FindControl
{
    public class AddressMapper : Profile
    {
        public AddressMapper()
        {

            CreateMap<Address, AppService.Core.Models.FindControl.FcAddressDto>()
                .ForMember(d => d.ZipUid, o => o.Ignore())
                .ReverseMap();

        }
    }
}
