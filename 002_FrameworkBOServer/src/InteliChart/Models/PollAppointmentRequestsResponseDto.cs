using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Appointment requests returned by a poll; Appointments starts empty.
    /// </summary>
    public class PollAppointmentRequestsResponseDto : PollBaseResponse
    {
        public List<AppointmentRequestDto> Appointments { get; set; } = new List<AppointmentRequestDto>();
    }
}
