using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Generic appointment requests returned by a poll; Appointments starts empty.
    /// </summary>
    public class PollGenericAppointmentRequestsDto : PollBaseResponse
    {
        public List<GenericAppointmentRequest> Appointments { get; set; } = new List<GenericAppointmentRequest>();
    }
}
