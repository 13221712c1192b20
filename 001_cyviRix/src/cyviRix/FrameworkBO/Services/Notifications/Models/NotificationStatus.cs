using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    /// <summary>
    /// Result of a notification request: one SendStatus per channel send, rolled up into IsSuccess.
    /// </summary>
    [Serializable]
    public class NotificationStatus
    {
        public NotificationStatus()
        {
            IsSuccess = true;
            SendStatues = new List<SendStatus>();
        }

        public bool IsSuccess { get; set; }

        public List<SendStatus> SendStatues { get; set; }

        /// <summary>
        /// Fails the whole request when any of its sends failed.
        /// </summary>
        public void RollupStatuses()
        {
            IsSuccess = SendStatues.All(s => s.IsSuccess);
        }

        /// <summary>
        /// Records an error that stopped the request before any channel was tried.
        /// </summary>
        public void SetFatalError(string summary, string details)
        {
            IsSuccess = false;
            var sendStatus = new SendStatus("fatal");
            sendStatus.SentSendStatusFailure(summary, details);
            SendStatues.Add(sendStatus);
        }

        /// <summary>
        /// Summary of the first failed send, or null when none failed.
        /// </summary>
        public string GetFirstError()
        {
            var failed = SendStatues.FirstOrDefault(s => !s.IsSuccess);
            if (failed == null)
            {
                return null;
            }

            return failed.Summary ?? failed.Result?.ResultDetails?.Summary;
        }
    }
}
