using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Email.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    /// <summary>
    /// An email queued for sending, with the details of the request it came from.
    /// </summary>
    [Serializable]
    public class EmailNotification
    {
        public List<EmailAddress> To { get; set; }

        public EmailAddress From { get; set; }

        public string Subject { get; set; }

        public string HtmlContent { get; set; }

        public string PlainTextContent { get; set; }

        public NotificationDetails Details { get; set; }
    }
}
