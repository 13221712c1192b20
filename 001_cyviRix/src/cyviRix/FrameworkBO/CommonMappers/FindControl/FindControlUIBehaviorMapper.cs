/*
 * Registers how a find-control behavior record becomes its UI DTO. Three stored strings are
 * deserialized by JsonConverter into the default column config, the validation config and the
 * required search parameters, while the output-format flag and the column config are not filled by
 * this map.
 */
using AppService.Frameworks.Core.Extensions;
using AutoMapper;
using cyviRix.FrameworkBO.DTO.Common;
using cyviRix.Prm.BusinessObject;
using SearchParameter = AppService.Core.Models.FindControl.SearchParameter;

namespace cyviRix.FrameworkBO.CommonMappers.FindControl
{
    public class FindControlUIBehaviorMapper : Profile
    {
        public FindControlUIBehaviorMapper()
        {
            CreateMap<ListFindControlBehavior, AppService.Core.Models.FindControl.FindControlUIBehaviorDto>()
                .ForMember(d => d.UseGenericOutputFormat, o => o.Ignore())
                .ForMember(d => d.ColumnsConfig, o => o.Ignore())
                .ForMember(d => d.DefaultColumnsConfig, o => o.MapFrom(s => JsonConverter.DeserializeObject<AppService.Core.Models.FindControl.FindControlColumnsConfigDto>(s.FieldsSetting)))
                .ForMember(d => d.ValidationConfig,
                    o => o.MapFrom(s => JsonConverter.DeserializeObject<AppService.Core.Models.FindControl.FindControlValidationConfigDto>(s.ValidationIndicator)))
                .ForMember(d => d.RequiredSearchParameters, o => o.MapFrom(s => JsonConverter.DeserializeObject<SearchParameter>(s.RequiredSearchParameters)));

        }

    }
}
