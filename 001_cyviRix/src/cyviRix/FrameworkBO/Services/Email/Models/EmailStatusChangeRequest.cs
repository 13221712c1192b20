/*
 * The request is keyed by EmailTrackingUid together with EmailAddress. ProviderProcessedTime is
 * the time the provider gives, not the time the request was built. Reason and Note are free text.
 * The send group and callback definition are carried along unchanged, and nothing here fills them.
 */
using System;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Email.Models
{
    /// <summary>
    /// A status the provider reported for one tracked email and address.
    /// </summary>
    public class EmailStatusChangeRequest
    {
        public Guid EmailTrackingUid { get; set; }

        public string EmailAddress { get; set; }

        public EmailStatusEnum Status { get; set; }

        public DateTime ProviderProcessedTime { get; set; }

        public string Reason { get; set; }

        public string Note { get; set; }

        public NotificationSendGroup NotificationSendGroup { get; set; }

        public EmailTrackingCallbackDefinition CallbackDefinition { get; set; }
    }
}
