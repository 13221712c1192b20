/*
 * Registers the map from an industry list record to its find-control DTO, copying IndustryUid into
 * Id and setting UserDefined to true only when the source value is 1.
 */
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers.FindControl
{
    public class IndustryMapper : Profile
    {
        public IndustryMapper()
        {
            CreateMap<ListIndustry, AppService.Core.Models.FindControl.FcIndustryDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.IndustryUid))
                .ForMember(d => d.UserDefined, o => o.MapFrom(s => s.UserDefined == 1))
                ;
        }

    }
}
