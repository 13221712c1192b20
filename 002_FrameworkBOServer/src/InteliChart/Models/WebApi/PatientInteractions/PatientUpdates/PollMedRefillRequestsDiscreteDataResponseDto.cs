/*
 * Poll response listing medication refill requests.
 */
using System.Collections.Generic;
using FrameworkBO.Server.InteliChart.Models.WebApi.PatientInteractions.PatientUpdates;

namespace FrameworkBO.Server.InteliChart.Models.WebApi.PatientInteractions.PatientUpdates
{
    public class PollMedRefillRequestsDiscreteDataResponseDto : PollBaseResponse
    {
        /// <summary>
        /// Starts empty, so a poll with no requests sends an empty list rather than null.
        /// </summary>
        public List<MedRefillDto> MedRefills { get; set; } = new List<MedRefillDto>();
    }
}
