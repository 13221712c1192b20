/*
 * AutoMapper profile that turns a ListDxTileConfiguration into a DxTileConfigurationDto, taking Pk
 * from DxTileConfigurationUid and copying Name.
 */
using AppService.Core.Models.Configuration;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Configuration
{
    public class DxTileConfigurationMapper : Profile
    {
        public DxTileConfigurationMapper()
        {
            // observationItemIds and InstanceId are ignored, so mapping leaves them at the DTO's
            // defaults and AutoMapper's configuration validation won't report them as unmapped.
            this.CreateMap<ListDxTileConfiguration, DxTileConfigurationDto>()
                .ForMember(x => x.Pk, o => o.MapFrom(s => s.DxTileConfigurationUid))
                .ForMember(x => x.Name, o => o.MapFrom(s => s.Name))
                .ForMember(x => x.observationItemIds, o => o.Ignore())
                .ForMember(x => x.InstanceId, o => o.Ignore());
        }
    }
}
