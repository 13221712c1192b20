/*
 * Identity record for a person: PersonId and SubjectId Guids, RelPersonIdentitySubjectId as a
 * string, resource and revoke URLs, and the verification message and URL.
 */
using System;

namespace AppService.Core.Models.Identity
{
    public class PersonIdentityResponseDto
    {
        public string FhirResourceUrl { get; set; }
        public string FhirUserRevokeUrl { get; set; }
        public Guid PersonId { get; set; }
        public string RelPersonIdentitySubjectId { get; set; }
        public Guid SubjectId { get; set; }
        public string VerificationMessage { get; set; }
        public string VerificationUrl { get; set; }
    }
}
