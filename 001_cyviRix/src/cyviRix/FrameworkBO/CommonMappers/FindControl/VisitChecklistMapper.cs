/*
 * Registers how a UI configuration record becomes a visit checklist DTO. Its uid is copied into
 * Id, and its name, notes, inactive and user-defined values are copied explicitly. Checklist items
 * are not mapped here and keep their default value.
 */
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers.FindControl
{
    public class VisitChecklistMapper : Profile
    {
        public VisitChecklistMapper()
        {
            CreateMap<ListUIConfiguration, AppService.Core.Models.FindControl.FcVisitChecklistDto>()
                .ForMember(x => x.Id, o => o.MapFrom(s => s.UIConfigurationUid))
                .ForMember(x => x.Name, o => o.MapFrom(s => s.Name))
                .ForMember(x => x.Inactive, o => o.MapFrom(s => s.Inactive))
                .ForMember(x => x.Notes, o => o.MapFrom(s => s.Notes))
                .ForMember(x => x.UserDefined, o => o.MapFrom(s => s.UserDefined))
                .ForMember(x => x.Inactive, o => o.MapFrom(s => s.Inactive))
                .ForMember(x => x.CheckListItems, o => o.Ignore());
        }
    }
}
