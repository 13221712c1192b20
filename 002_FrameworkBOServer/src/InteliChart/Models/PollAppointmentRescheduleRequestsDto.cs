using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Portal messages returned by a poll; Messages starts empty.
    /// </summary>
    public class PollAppointmentRescheduleRequestsDto : PollBaseResponse
    {
        public List<IcMessageDto> Messages { get; set; } = new List<IcMessageDto>();
    }
}
