/*
 * Defines AutoMapper maps in both directions between UserTileConfigurationDto and
 * UserTileConfiguration, pairing the Id and Uid properties. The DTO-to-entity map validates
 * against source members, with Pk excluded from that check. The reverse map fills Pk from
 * UserTileConfigurationUid and parses the stored Data text into a JObject.
 */
using AppService.Core.Models.Configuration;
using AutoMapper;
using AutoMapper.Configuration;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json.Linq;

namespace cyviRix.FrameworkBO.Configuration
{
    public class UserTileConfigurationMapper : Profile
    {
        public UserTileConfigurationMapper()
        {
            CreateMap<UserTileConfigurationDto, UserTileConfiguration>(MemberList.Source)
                .ForSourceMember(s => s.Pk, o => o.DoNotValidate())
                .ForMember(x => x.UserUid, o => o.MapFrom(s => s.UserId))
                .ForMember(x => x.TileConfigurationUid, o => o.MapFrom(s => s.TileConfigurationId))
                .DisableCtorValidation();

            CreateMap<UserTileConfiguration, UserTileConfigurationDto>()
                .ForMember(x => x.Pk, o => o.MapFrom(s => s.UserTileConfigurationUid))
                .ForMember(x => x.TileConfigurationId, o => o.MapFrom(s => s.TileConfigurationUid))
                .ForMember(x => x.UserId, o => o.MapFrom(s => s.UserUid))
                .ForMember(x => x.Data, o => o.MapFrom(s => JObject.Parse(s.Data)));
        }
    }
}
