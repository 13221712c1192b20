/*
 * Invite request: appointment and user Guids, plus contact and provider Guid lists that default to
 * null.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.InviteToCall
{
    public class InviteToCallParticipantsRequestDto
    {
        public Guid AppointmentId { get; set; }
        public List<Guid> ContactIds { get; set; }
        public List<Guid> ProviderIds { get; set; }
        public Guid UserId { get; set; }
    }
}
