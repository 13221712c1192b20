/*
 * AutoMapper profile that turns a ListFindControlBehavior into a FindControlUIBehaviorDto,
 * converting its column config and required search parameters through the Mappers helpers.
 */
using AppService.Core.Models.FindControl;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.FindControl
{
    public class FindControlUIBehaviorMapper : Profile
    {
        public FindControlUIBehaviorMapper()
        {
            // Each ForMember replaces default name matching for that one destination member; the
            // resolver gets the source and the destination being built, and reads only the source.
            CreateMap<ListFindControlBehavior, FindControlUIBehaviorDto>()
                .ForMember(
                    d => d.ColumnsConfig,
                    opt => opt.MapFrom((src, dest) => Mappers.FindControlColumnsConfig.Map(src.ColumnsConfig))
                )
                .ForMember(
                    d => d.RequiredSearchParameters,
                    opt =>
                        opt.MapFrom(
                            (src, dest) =>
                                Mappers.FindControlRequiredSearchParameters.Map(src.RequiredSearchParameters)
                        )
                );
        }
    }
}
