/*
 * Builds a person's contact information from a Notification record that the contact-list service
 * fetches using the database context from the repository base. Name fields are copied directly
 * into the DTO. Each non-empty email slot (two) and phone slot (four) becomes one contact entry
 * carrying that slot's allowed flag, in slot order. Empty slots are skipped, so the lists may be
 * shorter than the slot count or empty. A person with no record yields null rather than a DTO.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Repositories;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Interfaces;
using FrameworkBO.Util.NotificationService;

namespace FrameworkBO.Server.Repositories.Persons
{
    public class PersonContactInformationRepository : RepositoryBase, IPersonContactInformationRepository
    {
        private readonly IPersonContactListService personContactListService;
        public PersonContactInformationRepository(IAppServerDbContext appServerDbContext,
            IPersonContactListService personContactListService
            )
            : base(appServerDbContext)
        {
            this.personContactListService = personContactListService;
        }

        public PersonContactInformationDto GetContactInformation(Guid personUid)
        {
            Notification notification = GetPersonContactList(personUid);

            // No contact record for the uid means no DTO at all, so callers must handle null as
            // well as empty contact lists.
            if (notification is null)
                return null;

            return CreateContactInformation(notification);
        }

        private PersonContactInformationDto CreateContactInformation(Notification notification)
        {
            return new PersonContactInformationDto()
            {
                PersonUid = notification.PersonUid,
                FirstName = notification.PersonFName,
                MiddleName = notification.PersonMName,
                LastName = notification.PersonLName,
                EmailContacts = CreateEmailContacts(notification),
                SmsContacts = CreateSmsContacts(notification),
            };
        }
        /// <summary>
        /// Both email entries share one display name. An entry is added only when its address is
        /// non-empty, but its allowed flag is copied as stored, so an entry can be present yet not
        /// allowed.
        /// </summary>
        private List<PersonContactInformationDto.EmailContactInfo> CreateEmailContacts(Notification notification)
        {
            string displayName = CreateDisplayName(notification);   
            List<PersonContactInformationDto.EmailContactInfo> emailContacts = new List<PersonContactInformationDto.EmailContactInfo>();
            if (!String.IsNullOrEmpty(notification.Email1))
            {
                emailContacts.Add(new PersonContactInformationDto.EmailContactInfo()
                {
                    EmailRecipient = new EmailAddress { Email = notification.Email1, Name = displayName },
                    IsEmailAllowed = notification.AllowEmail1,
                });
            }
            if (!String.IsNullOrEmpty(notification.Email2))
            {
                emailContacts.Add(new PersonContactInformationDto.EmailContactInfo()
                {
                    EmailRecipient = new EmailAddress { Email = notification.Email2, Name = displayName },
                    IsEmailAllowed = notification.AllowEmail2,
                });
            }

            return emailContacts;
        }
        
        /// <summary>
        /// Joins first and last name with a single space and ignores the middle name. Examples:
        /// first A and last B give "A B"; only B gives "B"; neither gives null.
        /// </summary>
        private string CreateDisplayName(Notification notification)
        {
            string displayName=null;
            if (notification is null)
                return null;

            if (!String.IsNullOrEmpty(notification.PersonFName))
            {
                displayName = notification.PersonFName;
            }
            if (!String.IsNullOrEmpty(notification.PersonLName))
            {
                if (String.IsNullOrEmpty(displayName))
                {
                    displayName = notification.PersonLName;
                }
                else
                {
                    displayName += " " + notification.PersonLName; 
                }
            }
            return displayName;
        }

        /// <summary>
        /// Phone entries carry no name, only the number and its allowed flag. Slot order 1 to 4 is
        /// kept, and an empty slot between filled ones is skipped without leaving a gap.
        /// </summary>
        private List<PersonContactInformationDto.SmsContactInfo> CreateSmsContacts(Notification notification)
        {
            List<PersonContactInformationDto.SmsContactInfo> SmsContacts = new List<PersonContactInformationDto.SmsContactInfo>();

            if (!String.IsNullOrEmpty(notification.Phone1))
            {
                SmsContacts.Add(new PersonContactInformationDto.SmsContactInfo
                {
                    PhoneNumber = notification.Phone1,
                    IsSmsMessageAllowed = notification.AllowPhone1
                });
            }
            if (!String.IsNullOrEmpty(notification.Phone2))
            {
                SmsContacts.Add(new PersonContactInformationDto.SmsContactInfo
                {
                    PhoneNumber = notification.Phone2,
                    IsSmsMessageAllowed = notification.AllowPhone2
                });
            }
            if (!String.IsNullOrEmpty(notification.Phone3))
            {
                SmsContacts.Add(new PersonContactInformationDto.SmsContactInfo
                {
                    PhoneNumber = notification.Phone3,
                    IsSmsMessageAllowed = notification.AllowPhone3
                });
            }
            if (!String.IsNullOrEmpty(notification.Phone4))
            {
                SmsContacts.Add(new PersonContactInformationDto.SmsContactInfo
                {
                    PhoneNumber = notification.Phone4,
                    IsSmsMessageAllowed = notification.AllowPhone4
                });
            }
            return SmsContacts;
        }
        /// <summary>
        /// Uses the base class's shared database context rather than opening an object context as
        /// the other repositories here do.
        /// </summary>
        private Notification GetPersonContactList(Guid personUid)
        {
            return personContactListService.GetPersonContact(AppServerDbContext.DBContext, personUid);
        }
    }
}
