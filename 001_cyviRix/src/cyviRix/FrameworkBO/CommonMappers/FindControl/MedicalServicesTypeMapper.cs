/*
 * AutoMapper profile that maps a medical services type list item to its find-control DTO by
 * matching member names, with no custom rules.
 */
using AutoMapper;
using cyviRix.FrameworkBO.CommonMappers.FindControl;
using AppService.Core.Models.FindControl;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers.FindControl
{
    public class MedicalServicesTypeMapper : Profile
    {
        public MedicalServicesTypeMapper()
        {
            CreateMap<ListMedicalServicesType, FcMedicalServicesTypeDto>();
        }
    }
}
