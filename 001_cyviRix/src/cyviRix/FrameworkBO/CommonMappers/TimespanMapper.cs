/*
 * Registers the map from ListTimespan to TimespanDto. Only Id needs an explicit source,
 * TimespanUid, and other members are matched by name.
 */
using AutoMapper;

using cyviRix.Prm.BusinessObject;

using AppService.Core.Models.Common;
using AppService.Frameworks.Core.Extensions;

namespace cyviRix.FrameworkBO.CommonMappers
{
    public class TimespanMapper : Profile
    {
        public TimespanMapper()
        {
            CreateMap<ListTimespan, TimespanDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.TimespanUid))
                ;
        }
    }
}
