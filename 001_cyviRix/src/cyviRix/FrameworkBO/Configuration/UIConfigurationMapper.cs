/*
 * Defines AutoMapper maps both ways between stored UI configuration rows and UIConfigurationDto,
 * renaming the key and data-type id and parsing Data into a JSON object on the way out.
 */
using AppService.Core.Models.Configuration;
using AppService.Core.Utilities;
using AutoMapper;
using Newtonsoft.Json.Linq;

namespace cyviRix.FrameworkBO.Configuration {
    public class UIConfigurationMapper : Profile {
        public UIConfigurationMapper() {
            CreateMap<cyviRix.Prm.BusinessObject.ListUIConfiguration, UIConfigurationDto>()
                .ForMember(d => d.Pk, o => o.MapFrom(s => s.UIConfigurationUid))
                .ForMember(d => d.DataTypeId, o => o.MapFrom(s => s.UIConfigurationDataTypeUid))
                .ForMember(d => d.Data, o => o.MapFrom(s => JObject.Parse(s.Data)));

            CreateMap<UIConfigurationDto, cyviRix.Prm.BusinessObject.ListUIConfiguration>(MemberList.Source)
                .ForMember(d => d.UIConfigurationUid, o => o.MapFrom(s => s.Pk))
                .ForMember(d => d.UIConfigurationDataTypeUid, o => o.MapFrom(s => s.DataTypeId))
                .DisableCtorValidation();
        }
    }
}
