/*
 * Invite outcome: appointment and patient Guids, contact and provider lists, IsSuccessful, an
 * error message and per-person failures. Every list defaults to null.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.InviteToCall
{
    public class InviteToCallParticipantsResultDto
    {
        public Guid AppointmentId { get; set; }
        public List<Guid> ContactIds { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsSuccessful { get; set; }
        public List<InviteToCallParticipantFailure> ParticipantFailures { get; set; }
        public Guid PatientId { get; set; }
        public List<Guid> ProviderIds { get; set; }
    }
}
