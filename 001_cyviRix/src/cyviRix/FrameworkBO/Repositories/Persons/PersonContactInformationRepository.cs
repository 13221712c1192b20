/*
 * Builds a PersonContactInformationDto for one person from the Notification record returned by the
 * injected IPersonContactListService. GetContactInformation fetches that record through the
 * provider's DBContext and, if one exists, turns it into the DTO. The DTO holds the person's names
 * plus separate lists of email and SMS contacts. Each list holds only the slots that carry a
 * value, keeps slot order, and pairs each address or number with its own allowed flag, so a
 * blocked contact is still reported but marked as not allowed.
 */
using System;
using System.Collections.Generic;
using FrameworkBO.MobileNeo;
using FrameworkBO.Util.NotificationService;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using Neo.Core;

namespace cyviRix.FrameworkBO.Repositories.Persons
{
    public class PersonContactInformationRepository : RepositoryBase, IPersonContactInformationRepository
    {
        /// <summary>
        /// Supplies the Notification record; this repository only reshapes it.
        /// </summary>
        private readonly IPersonContactListService personContactListService;

        public PersonContactInformationRepository(IDBContextProvider dbContextProvider,
                                                  IPersonContactListService personContactListService)
            : base(dbContextProvider)
        {
            this.personContactListService = personContactListService;
        }

        public PersonContactInformationDto GetContactInformation(Guid personUid)
        {
            Notification notification = GetPersonContactList(personUid);
            // No contact record means no DTO: callers get null, not an object with empty lists.
            if(notification == null)
                return null;

            return CreateContactInformation(notification);
        }

        /// <summary>
        /// Names are copied as they are, including empty ones; only the contact lists filter out
        /// blanks.
        /// </summary>
        private PersonContactInformationDto CreateContactInformation(Notification notification)
        {
            var personContactInformation = new PersonContactInformationDto
                {
                    PersonUid = notification.PersonUid,
                    FirstName = notification.PersonFName,
                    MiddleName = notification.PersonMName,
                    LastName = notification.PersonLName,
                    EmailContacts = CreateEmailContacts(notification),
                    SmsContacts = CreateSmsContacts(notification)
                };
            return personContactInformation;
        }

        /// <summary>
        /// Holds up to two entries, Email1 before Email2; an empty slot is skipped, so a value in
        /// Email2 alone yields a single entry.
        /// </summary>
        private List<PersonContactInformationDto.EmailContactInfo> CreateEmailContacts(Notification notification)
        {
            // One display name is computed and reused for both addresses.
            string displayName = CreateDisplayName(notification);

            var emailContacts = new List<PersonContactInformationDto.EmailContactInfo>();
            if (!string.IsNullOrEmpty(notification.Email1))
            {
                emailContacts.Add(new PersonContactInformationDto.EmailContactInfo()
                {
                    EmailRecipient = new Services.Email.Models.EmailAddress
                    {
                        Email = notification.Email1,
                        Name = displayName,
                    },
                    IsEmailAllowed = notification.AllowEmail1
                });
            }

            if (!string.IsNullOrEmpty(notification.Email2))
            {
                emailContacts.Add(new PersonContactInformationDto.EmailContactInfo()
                {
                    EmailRecipient = new Services.Email.Models.EmailAddress
                    {
                        Email = notification.Email2,
                        Name = displayName,
                    },
                    IsEmailAllowed = notification.AllowEmail2
                });
            }

            return emailContacts;
        }

        /// <summary>
        /// Joins first and last name with one space, so "F" and "L" give "F L", "L" alone gives
        /// "L", and neither gives null. The middle name is not used here, although it is copied
        /// into the DTO separately.
        /// </summary>
        string CreateDisplayName(Notification notification)
        {
            string displayName = null;
            if (notification == null)
                return null;

            if (!string.IsNullOrEmpty(notification.PersonFName))
                displayName = notification.PersonFName;

            if (!string.IsNullOrEmpty(notification.PersonLName))
            {
                if (string.IsNullOrEmpty(displayName))
                    displayName = notification.PersonLName;
                else
                    displayName = displayName + " " + notification.PersonLName;
            }
            return displayName;
        }

        /// <summary>
        /// Holds up to four entries in slot order from Phone1 to Phone4, each with its matching
        /// AllowPhone flag. Empty slots are skipped, so a person with only Phone3 gets a one-item
        /// list.
        /// </summary>
        private List<PersonContactInformationDto.SmsContactInfo> CreateSmsContacts(Notification notification)
        {
            var smsContacts = new List<PersonContactInformationDto.SmsContactInfo>();
            if(!string.IsNullOrEmpty(notification.Phone1))
                smsContacts.Add(new PersonContactInformationDto.SmsContactInfo()
                    {
                        PhoneNumber = notification.Phone1,
                        IsSmsMessageAllowed = notification.AllowPhone1
                    });

            if(!string.IsNullOrEmpty(notification.Phone2))
                smsContacts.Add(new PersonContactInformationDto.SmsContactInfo()
                    {
                        PhoneNumber = notification.Phone2,
                        IsSmsMessageAllowed = notification.AllowPhone2
                    });

            if(!string.IsNullOrEmpty(notification.Phone3))
                smsContacts.Add(new PersonContactInformationDto.SmsContactInfo()
                    {
                        PhoneNumber = notification.Phone3,
                        IsSmsMessageAllowed = notification.AllowPhone3
                    });

            if(!string.IsNullOrEmpty(notification.Phone4))
                smsContacts.Add(new PersonContactInformationDto.SmsContactInfo()
                    {
                        PhoneNumber = notification.Phone4,
                        IsSmsMessageAllowed = notification.AllowPhone4
                    });

            return smsContacts;
        }

        private Notification GetPersonContactList(Guid personUid)
        {
            // Uses the provider's shared DBContext instead of opening a disposable object context,
            // so nothing is disposed here.
            Notification notification = personContactListService.GetPersonContact(DBContextProvider.DBContext, personUid);
            return notification;
        }
    }
}
