/*
 * Defines the AutoMapper mappings in both directions between the stored home dashboard tile
 * configuration entity and its DTO, pairing each Uid-suffixed entity field with its Id or Pk
 * counterpart on the DTO. Tile data is kept as a JSON string on the entity and turned into a
 * JObject on the DTO.
 */
using AppService.Core.Models.HomeDashboard;
using AutoMapper;
using Newtonsoft.Json.Linq;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.HomeDashboard.Configuration
{
    public class HomeDashboardUserConfigurationMapper : Profile
    {
        public HomeDashboardUserConfigurationMapper()
        {
            CreateMap<HomeDashboardUserConfiguration, HomeDashboardUserConfigurationDto>()
                .ForMember(d => d.Pk, o => o.MapFrom(s => s.HomeDashboardUserConfigurationUid))
                .ForMember(d => d.UserId, o => o.MapFrom(s => s.UserPrmUid))
                .ForMember(d => d.TileInstanceId, o => o.MapFrom(s => s.TileInstanceUid))
                .ForMember(d => d.isPrimaryControl, o => o.MapFrom(s => s.IsPrimaryControl))
                .ForMember(d => d.Data, o => o.MapFrom(s => JObject.Parse(s.TileData)))
                .ForMember(d => d.TileTypeId, o => o.MapFrom(s => s.TileTypeUid))
                .ForMember(d => d.UserDefined, o => o.MapFrom(s => s.UserDefined))
                .ForMember(d => d.LastModifiedDate, o => o.MapFrom(s => s.LastModifiedDate));

            // MemberList.Source makes configuration validation check that every DTO member is
            // mapped, instead of every entity member, and DisableCtorValidation skips constructor
            // checks for the entity.
            CreateMap<HomeDashboardUserConfigurationDto, HomeDashboardUserConfiguration>(MemberList.Source)
                .ForMember(d => d.HomeDashboardUserConfigurationUid, o => o.MapFrom(s => s.Pk))
                .ForMember(d => d.UserPrmUid, o => o.MapFrom(s => s.UserId))
                .ForMember(d => d.TileInstanceUid, o => o.MapFrom(s => s.TileInstanceId))
                .ForMember(d => d.IsPrimaryControl, o => o.MapFrom(s => s.isPrimaryControl))
                .ForMember(d => d.TileData, o => o.MapFrom(s => s.Data))
                .ForMember(d => d.TileTypeUid, o => o.MapFrom(s => s.TileTypeId))
                .ForMember(d => d.UserDefined, o => o.MapFrom(s => s.UserDefined))
                .ForMember(d => d.LastModifiedDate, o => o.MapFrom(s => s.LastModifiedDate))
                .DisableCtorValidation();
        }
    }
}
