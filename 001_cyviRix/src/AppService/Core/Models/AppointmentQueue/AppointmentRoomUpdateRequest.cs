/*
 * Request to put an appointment, given by string id, into a room by Guid.
 */
using System;

namespace AppService.Core.Models.AppointmentQueue
{
    public class AppointmentRoomUpdateRequest
    {
        public string appointmentId { get; set; }
        public Guid roomId { get; set; }
    }
}
