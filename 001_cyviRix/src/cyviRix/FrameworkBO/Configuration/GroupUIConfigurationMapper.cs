/*
 * Defines an AutoMapper profile that turns a ListGroupUIConfiguration into a
 * GroupUIConfigurationDto, taking Pk and DataTypeId from the differently named uid properties and
 * copying the remaining fields.
 */
using AutoMapper;
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.Configuration;

namespace cyviRix.FrameworkBO.Configuration
{
    public class GroupUIConfigurationMapper : Profile
    {
        public GroupUIConfigurationMapper()
        {
            CreateMap<ListGroupUIConfiguration, GroupUIConfigurationDto>()
                .ForMember(x => x.Pk, o => o.MapFrom(s => s.GroupUIConfigurationUid))
                .ForMember(x => x.Name, o => o.MapFrom(s => s.Name))
                .ForMember(x => x.DataTypeId, o => o.MapFrom(s => s.UIConfigurationDataTypeUid))
                .ForMember(x => x.UserDefined, o => o.MapFrom(s => s.UserDefined))
                .ForMember(x => x.LastModifiedDate, o => o.MapFrom(s => s.LastModifiedDate));

        }
    }
}
