/*
 * AutoMapper profile that maps Phone to its find-control DTO and back, matching member names in
 * both directions.
 */
using AutoMapper;
using cyviRix.FrameworkBO.CommonMappers.FindControl;
using AppService.Core.Models.FindControl;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers.FindControl
{
    public class PhoneMapper : Profile
    {
        public PhoneMapper()
        {
           CreateMap<Phone, FcPhoneDto>().ReverseMap();
        }
    }
}
