/*
 * Registers an AutoMapper profile that copies a ListFindControlBehavior into a
 * FindControlBehaviorDto.
 */
using AppService.Core.Models.FindControl;
using AutoMapper;
using cyviRix.Prm.BusinessObject;
using AppService.Frameworks.Core.Extensions;

namespace FrameworkBO.Server.FindControl
{
    public class FindControlBehaviorMapper : Profile
    {
        public FindControlBehaviorMapper()
        {
            // Members are matched by name, except the three Uid fields, which each pass through
            // AsNullable before assignment.
            CreateMap<ListFindControlBehavior, FindControlBehaviorDto>()
                .ForMember(d => d.SecurityGroupUid,
                    o => o.MapFrom(s => s.SecurityGroupUid.AsNullable()))
                .ForMember(d => d.AddInUid,
                    o => o.MapFrom(s => s.AddInUid.AsNullable()))
                .ForMember(d => d.FindTableUid,
                    o => o.MapFrom(s => s.FindTableUid.AsNullable()))
                ;
        }
    }
}
