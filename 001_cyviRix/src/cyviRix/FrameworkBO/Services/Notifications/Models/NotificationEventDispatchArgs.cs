using System;
using cyviRix.FrameworkBO.Services.Email.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    /// <summary>
    /// A provider event (email status) to hand to a notification's callback handler.
    /// </summary>
    public class NotificationEventDispatchArgs
    {
        public EmailStatusEnum EmailStatus { get; set; }

        public NotificationRecipients NotificationRecipients { get; set; }

        public DateTime? ProcessedTime { get; set; }

        public string Reason { get; set; }

        public NotificationSendGroup NotificationSendGroup { get; set; }
    }
}
