/*
 * A batch of queue rows; MoreAppointmentsAvailable tells whether further rows exist beyond
 * Details.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.AppointmentQueue
{
    public class AppointmentQueueDetailListDto
    {
        public List<AppointmentQueueDetailDto> Details { get; set; }
        public bool MoreAppointmentsAvailable { get; set; }
    }
}
