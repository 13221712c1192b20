using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Email.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    /// <summary>
    /// Status of one channel's send ("email", "sms") for a notification request.
    /// </summary>
    [Serializable]
    public class SendStatus
    {
        public SendStatus()
        {
        }

        public SendStatus(string sendType)
        {
            SendType = sendType;
        }

        public string SendType { get; set; }

        public bool IsFailure { get; set; }

        public bool IsQueued { get; set; }

        public string Summary { get; set; }

        public string Details { get; set; }

        public NotificationSendResult Result { get; set; }

        public List<EmailAddress> ToEmailAddresses { get; set; }

        public List<string> PhoneNumbers { get; set; }

        public string EmailSubject { get; set; }

        /// <summary>
        /// Succeeds until a failure is recorded or the queuing result says it failed.
        /// </summary>
        public bool IsSuccess
        {
            get { return !IsFailure && (Result == null || Result.IsSuccess); }
        }

        public void SetQueued()
        {
            IsQueued = true;
        }

        public void SentSendStatusFailure(string summary, string details = null)
        {
            IsFailure = true;
            IsQueued = false;
            Summary = summary;
            Details = details;
        }
    }
}
