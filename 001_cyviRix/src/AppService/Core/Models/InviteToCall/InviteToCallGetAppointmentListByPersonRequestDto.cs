/*
 * Appointment list query: person and patient Guids, a participant type string, and an optional
 * start-time bound that can be null.
 */
using System;

namespace AppService.Core.Models.InviteToCall
{
    public class InviteToCallGetAppointmentListByPersonRequestDto
    {
        public DateTime? AfterAppointmentStartDateTime { get; set; }
        public string ParticipantType { get; set; }
        public Guid PatientUid { get; set; }
        public Guid PersonUid { get; set; }
    }
}
