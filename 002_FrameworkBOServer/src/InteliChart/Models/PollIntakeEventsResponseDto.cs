/*
 * Adds intake events to the poll result fields, starting as null.
 */
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class PollIntakeEventsResponseDto : PollBaseResponse
    {
        public IEnumerable<IcPollIntakeEventDto> IntakeEvents { get; set; }
    }
}
