/*
 * Holds a person's name together with their email and SMS contact lists. The constructor creates
 * both lists, so a new instance starts with empty lists rather than null.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Email.Models;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class PersonContactInformationDto
    {
        public PersonContactInformationDto()
        {
            EmailContacts = new List<EmailContactInfo>();
            SmsContacts = new List<SmsContactInfo>();
        }

        public Guid PersonUid { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public List<EmailContactInfo> EmailContacts { get; set; }

        public List<SmsContactInfo> SmsContacts { get; set; }

        public class EmailContactInfo
        {
            public EmailAddress EmailRecipient { get; set; }

            /// <summary>
            /// A nullable flag, so an unset permission (null) stays distinct from an explicit
            /// false.
            /// </summary>
            public bool? IsEmailAllowed { get; set; }
        }

        public class SmsContactInfo
        {
            public string PhoneNumber { get; set; }

            /// <summary>
            /// Also nullable, keeping an unset SMS permission distinct from false.
            /// </summary>
            public bool? IsSmsMessageAllowed { get; set; }
        }
    }
}
