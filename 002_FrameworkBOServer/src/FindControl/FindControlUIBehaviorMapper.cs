/*
 * Registers an AutoMapper profile for FindControlUIBehaviorDto. The profile turns the behavior's
 * JSON text fields back into structured DTOs.
 */
using AppService.Core.Models.FindControl;
using AutoMapper;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json;

namespace FrameworkBO.Server.FindControl
{
    public class FindControlUIBehaviorMapper : Profile
    {
        public FindControlUIBehaviorMapper()
        {
            // ColumnsConfig and RequiredSearchParameters are deserialized with Newtonsoft.Json.
            // Other members map by name.
            CreateMap<ListFindControlBehavior, FindControlUIBehaviorDto>()
                .ForMember(d => d.ColumnsConfig,
                    o => o.MapFrom(s => JsonConvert.DeserializeObject<FindControlColumnsConfigDto>(s.ColumnsConfig)))
                .ForMember(d => d.RequiredSearchParameters,
                    o => o.MapFrom(s => JsonConvert.DeserializeObject<FindControlRequiredSearchParametersDto>(s.RequiredSearchParameters)))
                ;
        }
    }
}
