/*
 * AutoMapper profile that maps a lab bill code list item to its find-control DTO. Id comes from
 * LabBillCodeUid and the other members are matched by name.
 */
using AutoMapper;
using cyviRix.FrameworkBO.CommonMappers.FindControl;
using AppService.Core.Models.FindControl;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers.FindControl
{
    public class LabBillCodeMapper : Profile
    {
        public LabBillCodeMapper()
        {
            CreateMap<ListLabBillCode, FcLabBillCodeDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.LabBillCodeUid));
        }
    }
}
