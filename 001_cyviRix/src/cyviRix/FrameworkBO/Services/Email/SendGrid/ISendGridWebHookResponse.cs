using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Email.Models;

namespace cyviRix.FrameworkBO.Services.Email.SendGrid
{
    /// <summary>
    /// Result of processing a single webhook response from sendgrid.
    /// </summary>
    public interface ISendGridWebHookResponse
    {
        /// <summary>
        /// Problems found while validating the packet.
        /// </summary>
        List<string> Errors { get; }

        /// <summary>
        /// Check this before using StatusChangeRequest.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// The status change derived from the webhook entry.
        /// </summary>
        EmailStatusChangeRequest StatusChangeRequest { get; }

        /// <summary>
        /// Set once delivered to a listener so it is not sent again.
        /// </summary>
        bool HasBeenSentToNotificationListener { get; set; }
    }
}
