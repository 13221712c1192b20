using System;

namespace cyviRix.FrameworkBO.Services.CommunicationPreferences.Models
{
    /// <summary>
    /// A person's contact preference for one integration partner, mapped from the CommunicationPreference row.
    /// </summary>
    public class CommunicationPreferenceDto
    {
        public Guid CommunicationPreferenceUid { get; set; }
        public Guid IntegrationPartnerUid { get; set; }
        public string EmailAddress { get; set; }
        public string SmsNumber { get; set; }
        public string VoiceNumber { get; set; }
    }
}
