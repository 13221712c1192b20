/*
 * One failed participant: the person's Guid, whether contact or provider, and the error message.
 */
using System;

namespace AppService.Core.Models.InviteToCall
{
    public class InviteToCallParticipantFailure
    {
        public string ErrorMessage { get; set; }
        public ParticipantTypes ParticipantType { get; set; }
        public Guid PersonId { get; set; }
    }
}
