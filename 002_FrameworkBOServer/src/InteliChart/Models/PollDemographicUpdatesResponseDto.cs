/*
 * Adds demographic updates to the poll result fields. The list starts empty, not null, so a new
 * object enumerates as empty.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class PollDemographicUpdatesResponseDto : PollBaseResponse
    {
        public IEnumerable<DemographicsUpdateDto> Updates { get; set; } = new List<DemographicsUpdateDto>();
    }
}
