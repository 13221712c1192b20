/*
 * Adds social history updates to the poll result fields. The list starts empty, not null, so a new
 * object enumerates as empty.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class PollSocialHistoryUpdatesResponseDto : PollBaseResponse
    {
        public IEnumerable<SocialHistoryUpdateDto> Updates { get; set; } = new List<SocialHistoryUpdateDto>();
    }
}
