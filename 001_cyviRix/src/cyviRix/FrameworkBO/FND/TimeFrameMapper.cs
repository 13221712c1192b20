using System.Globalization;
using AppService.Core.Models.Common;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.FND
{
    /// <summary>
    /// A time frame column (onset, resolved, ...) as the client reads it: the chosen frame's id and the date it stands
    /// for, in the invariant form the time frame service gives calculated dates.
    /// </summary>
    public class TimeFrameMapper : Profile
    {
        public TimeFrameMapper()
        {
            CreateMap<TimeFrame, TimeFrameTypeDto>()
                .ForMember(x => x.Id, o => o.MapFrom(s => s.TimeFrameUid ?? System.Guid.Empty))
                .ForMember(x => x.Date, o => o.MapFrom(s => s.FuzzyDate.HasValue ? s.FuzzyDate.Value.ToString(CultureInfo.InvariantCulture) : null));
        }
    }
}
