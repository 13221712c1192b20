/*
 * Builds a UI configuration history DTO from a history record and its related configuration and
 * data records, then maps that DTO onto a UIConfigurationDto. The two maps run as a chain: the
 * first map's UIConfigurationId becomes the configuration DTO's Pk, so a history entry can be
 * shown as the configuration it belongs to.
 */
using AppService.Core.Models.Configuration;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json.Linq;
using AutoMapper;

namespace cyviRix.FrameworkBO.Configuration
{
    public class UIConfigurationHistoryMapper : Profile
    {
        public UIConfigurationHistoryMapper()
        {
            // Name, ExternalID, Notes and Data are read through UIConfiguration and
            // UIConfigurationHistoryData, so both must be loaded on the source. The stored data
            // string is parsed with JObject.Parse, which throws on text that is not a JSON object.
            this.CreateMap<UIConfigurationHistory, UIConfigurationHistoryDto>()
                .ForMember(x => x.Pk, o => o.MapFrom(s => s.UIConfigurationHistoryUid))
                .ForMember(x => x.GroupingId, o => o.MapFrom(s => s.GroupingUid))
                .ForMember(x => x.DataTypeId, o => o.MapFrom(s => s.UIConfigurationDataTypeUid))
                .ForMember(x => x.UIConfigurationId, o => o.MapFrom(s => s.UIConfigurationUid))
                .ForMember(x => x.Name, o => o.MapFrom(s => s.UIConfiguration.Name))
                .ForMember(x => x.Data, o => o.MapFrom(s => JObject.Parse(s.UIConfigurationHistoryData.Data)))
                .ForMember(x => x.ExternalID, o => o.MapFrom(s => s.UIConfiguration.ExternalID))
                .ForMember(x => x.Notes, o => o.MapFrom(s => s.UIConfiguration.Notes))
                ;
            // Pk takes the configuration's id, not the history row's Pk. Other members map by
            // matching names.
            CreateMap<UIConfigurationHistoryDto, UIConfigurationDto>()
                .ForMember(x => x.Pk, o => o.MapFrom(s => s.UIConfigurationId));
        }
    }
}
