/*
 * Carries only the Guid of the appointment that changed.
 */
using System;

namespace AppService.Core.Models.AppointmentQueue
{
    public class VisitAppointmentChangedDto
    {
        public Guid AppointmentId { get; set; }
    }
}
