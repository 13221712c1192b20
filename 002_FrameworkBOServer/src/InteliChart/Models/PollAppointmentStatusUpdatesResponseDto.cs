/*
 * Adds appointment status updates to the poll result fields. The list starts as null.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class PollAppointmentStatusUpdatesResponseDto : PollBaseResponse
    {
        public IEnumerable<IcAppointmentStatusUpdateDto> AppointmentStatus { get; set; }
    }
}
