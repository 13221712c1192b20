/*
 * Both lists start empty rather than null, so callers can add to them or count them straight away.
 * A set may hold addresses, numbers, both or neither, and nothing here removes duplicates.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Email.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    /// <summary>
    /// Addresses and numbers a notification event is about.
    /// </summary>
    [Serializable]
    public class NotificationRecipients
    {
        public NotificationRecipients()
        {
            EmailAddresses = new List<EmailAddress>();
            PhoneNumbers = new List<string>();
        }

        public List<EmailAddress> EmailAddresses { get; set; }

        public List<string> PhoneNumbers { get; set; }
    }
}
