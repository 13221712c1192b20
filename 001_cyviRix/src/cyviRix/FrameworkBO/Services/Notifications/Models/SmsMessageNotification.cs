using System;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    /// <summary>
    /// A text message queued for sending, with the details of the request it came from.
    /// </summary>
    [Serializable]
    public class SmsMessageNotification
    {
        public string SendingPhoneNumber { get; set; }

        public string ToPhoneNumber { get; set; }

        public string PlainTextContent { get; set; }

        public NotificationDetails Details { get; set; }
    }
}
