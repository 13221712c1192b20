using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Email.Models
{
    /// <summary>
    /// An email handed to the email provider.
    /// </summary>
    public class Email
    {
        public EmailAddress From { get; set; }

        public List<EmailAddress> To { get; set; }

        public string Subject { get; set; }

        public string HtmlContent { get; set; }

        public string PlainTextContent { get; set; }

        public List<EmailAttachment> Attachments { get; set; }

        /// <summary>
        /// Text added as a footer when set (debugging aid).
        /// </summary>
        public string DebugInfo { get; set; }

        public NotificationSendGroup NotificationSendGroup { get; set; }

        /// <summary>
        /// Send groups the recipient may manage from the unsubscribe page.
        /// </summary>
        public List<NotificationSendGroup> NotificationSendGroupsForManagement { get; set; }

        /// <summary>
        /// Key of the tracking row; it goes with the message so provider events find their way back.
        /// </summary>
        public Guid PrmEmailTrackingUid { get; set; }
    }
}
