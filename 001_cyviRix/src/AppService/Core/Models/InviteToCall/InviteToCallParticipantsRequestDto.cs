using System;

namespace AppService.Core.Models.InviteToCall
{
    public class InviteToCallParticipantsRequestDto
    {
        public string AppointmentId { get; set; }
        public object ContactIds { get; set; }
        public object ProviderIds { get; set; }
        public Guid UserId { get; set; }
    }
}
