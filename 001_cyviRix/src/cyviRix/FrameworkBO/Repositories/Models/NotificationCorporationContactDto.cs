/*
 * Collects a corporation's notification contacts as separate email and SMS lists, and each entry
 * pairs an address or a phone number with a nullable permission flag.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Email.Models;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class NotificationCorporationContactDto
    {
        public Guid CorporationUid { get; set; }
        public string Name { get; set; }

        public List<EmailContactInfo> EmailContacts { get; set; }
        public List<SmsContactInfo> SmsContacts { get; set; }

        /// <summary>
        /// Starts both lists empty, so callers can add contacts without first checking for null.
        /// </summary>
        public NotificationCorporationContactDto()
        {
            EmailContacts = new List<EmailContactInfo>();
            SmsContacts = new List<SmsContactInfo>();
        }

        public class EmailContactInfo
        {
            public EmailAddress EmailRecipient { get; set; }
            /// <summary>
            /// Left unset, this flag is null, which is a third state besides true and false.
            /// </summary>
            public bool? IsEmailAllowed { get; set; }
        }

        public class SmsContactInfo
        {
            public string PhoneNumber { get; set; }
            public bool? IsSmsMessageAllowed { get; set; }
        }
    }
}
