/*
 * Registration result: PersonId, subject Type, ApiResourceUrl, and the verification message and
 * URL. The challenge question and answer are typed object here, not string.
 */
using System;

namespace AppService.Core.Models.Identity
{
    public class PersonIdentityRegistrationResponseDto
    {
        public string ApiResourceUrl { get; set; }
        public object ChallengeAnswer { get; set; }
        public object ChallengeQuestion { get; set; }
        public Guid PersonId { get; set; }
        public cyviRix.Prm.BusinessObject.RelPersonIdentitySubjectBase.Types Type { get; set; }
        public string VerificationMessage { get; set; }
        public string VerificationUrl { get; set; }
    }
}
