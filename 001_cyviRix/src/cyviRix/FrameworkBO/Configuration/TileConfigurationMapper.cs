/*
 * Registers AutoMapper maps in both directions between tile configuration DTOs and
 * ListTileConfiguration records. Each map renames the Id members to their Uid counterparts or
 * back.
 */
using AppService.Core.Models.Configuration;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json.Linq;
using AutoMapper;

namespace cyviRix.FrameworkBO.Configuration
{
    public class TileConfigurationMapper : Profile
    {
        public TileConfigurationMapper()
        {
            // MemberList.Source makes configuration validation check that every DTO member is
            // mapped. TileConfigurationId is exempt from that check, and constructor validation is
            // turned off.
            this.CreateMap<TileConfigurationDto, ListTileConfiguration>(MemberList.Source)
                .ForSourceMember(s => s.TileConfigurationId, o => o.DoNotValidate())
                .ForMember(x => x.TileConfigurationUid, o => o.MapFrom(s => s.TileConfigurationId))
                .ForMember(x => x.TileTypeUid, o => o.MapFrom(s => s.TileTypeId))
                .ForMember(x => x.UIConfigurationUid, o => o.MapFrom(s => s.UIConfigurationId))
                .DisableCtorValidation();

            // Data is stored as a string and parsed into a JObject here. JObject.Parse throws on
            // text that is not a JSON object, so bad stored data fails the map.
            this.CreateMap<ListTileConfiguration, TileConfigurationDto>()
                .ForMember(x => x.TileConfigurationId, o => o.MapFrom(s => s.TileConfigurationUid))
                .ForMember(x => x.TileTypeId, o => o.MapFrom(s => s.TileTypeUid))
                .ForMember(x => x.UIConfigurationId, o => o.MapFrom(s => s.UIConfigurationUid))
                .ForMember(x => x.Data, o => o.MapFrom(s => JObject.Parse(s.Data)));
        }
    }
}
