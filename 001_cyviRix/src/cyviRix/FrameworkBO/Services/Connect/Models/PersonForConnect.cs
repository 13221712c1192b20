/*
 * Holds a person's identity, birth date, address, emails, phones, communication preference and
 * language as plain settable properties. FullName is kept apart from FirstName and LastName, and
 * nothing here derives one from the others. The Emails and Phones arrays stay null until set.
 */
using System;

namespace cyviRix.FrameworkBO.Services.Connect.Models
{
    public class PersonForConnect
    {
        public Guid Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string FullName { get; set; }

        public DateTime BirthDate { get; set; }

        public AddressForConnect Address { get; set; }

        public EmailForConnect[] Emails { get; set; }

        public PhoneForConnect[] Phones { get; set; }

        public CommunicationPreferenceForConnect CommunicationPreference { get; set; }

        public string Language { get; set; }
    }
}
