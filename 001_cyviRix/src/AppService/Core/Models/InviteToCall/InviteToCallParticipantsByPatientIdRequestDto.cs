/*
 * Invite by patient Guid. The contact and provider lists have no default, so they may be null.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.InviteToCall
{
    public class InviteToCallParticipantsByPatientIdRequestDto
    {
        public List<Guid> ContactIds { get; set; }
        public Guid PatientId { get; set; }
        public List<Guid> ProviderIds { get; set; }
    }
}
