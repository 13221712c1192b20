/*
 * Participants of one appointment: the patient Guid, plus provider, contact and telehealth
 * participant Guid lists that start empty rather than null, with a GetSuccess flag and an error
 * message.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.InviteToCall
{
    public class InviteToCallGetParticipantsResultDto
    {
        public Guid AppointmentId { get; set; }
        public List<Guid> AppointmentTelehealthParticipantIds { get; set; } = new List<Guid>();
        public List<Guid> ContactIds { get; set; } = new List<Guid>();
        public string ErrorMessage { get; set; }
        public bool GetSuccess { get; set; }
        public Guid PatientId { get; set; }
        public List<Guid> ProviderIds { get; set; } = new List<Guid>();
    }
}
