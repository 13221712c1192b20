/*
 * Registers the map from a find-control behavior record to its DTO. The three uid members are
 * passed through the AsNullable extension before assignment, and every other member is matched by
 * AutoMapper's same-name convention.
 */
using AppService.Frameworks.Core.Extensions;
using AutoMapper;
using cyviRix.Prm.BusinessObject;
using SearchParameter = AppService.Core.Models.FindControl.SearchParameter;

namespace cyviRix.FrameworkBO.CommonMappers.FindControl
{
    public class FindControlBehaviorMapper : Profile
    {
        public FindControlBehaviorMapper()
        {
            CreateMap<ListFindControlBehavior, AppService.Core.Models.FindControl.FindControlBehaviorDto>()
                .ForMember(d => d.SecurityGroupUid, o => o.MapFrom(s => s.SecurityGroupUid.AsNullable()))
                .ForMember(d => d.AddInUid, o => o.MapFrom(s => s.AddInUid.AsNullable()))
                .ForMember(d => d.FindTableUid, o => o.MapFrom(s => s.FindTableUid.AsNullable()))
                ;
        }
    }
}
