using System;

namespace AppService.Core.Models.InviteToCall
{
    public class InviteToCallParticipantsByPatientIdRequestDto
    {
        public object ContactIds { get; set; }
        public Guid PatientId { get; set; }
        public object ProviderIds { get; set; }
    }
}
