using System;

namespace cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO
{
    /// <summary>
    /// The identity server's answer to a user registration: the subject created for the person
    /// and how he verifies it.
    /// </summary>
    public class UsersRegistrationResponseDto
    {
        public Guid SubjectId { get; set; }
        public string VerificationUrl { get; set; }
        public string Message { get; set; }
    }
}
