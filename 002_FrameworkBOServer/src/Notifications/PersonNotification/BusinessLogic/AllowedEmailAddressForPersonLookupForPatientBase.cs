/*
 * Looks up a person's contact record and returns the email addresses that may receive mail for one
 * send group. Subclasses supply only the send group. AllowedEmailAddresses throws
 * NotificationServiceException when no record exists for the person. Otherwise it keeps each
 * contact that has a non-empty address and whose block status allows sending for that group.
 */
using System;
using System.Collections.Generic;
using FrameworkBO.Server.Notifications.PersonNotification.Interfaces;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.PersonNotification.BusinessLogic
{
    public abstract class AllowedEmailAddressForPersonLookupForPatientBase : IAllowedEmailAddressForPersonLookupBySendGroup
    {
        private readonly IEmailStatusBlockService emailStatusBlockService;
        private readonly IPersonContactInformationRepository personContactInformationRepository;
        /// <summary>
        /// Holds the record from the most recent call and is overwritten on each call, so it is
        /// shared state across calls on one instance.
        /// </summary>
        private PersonContactInformationDto personContactInformationDto;

        protected AllowedEmailAddressForPersonLookupForPatientBase(IPersonContactInformationRepository personContactInformationRepository, IEmailStatusBlockService emailStatusBlockService)
        {
            this.personContactInformationRepository = personContactInformationRepository;
            this.emailStatusBlockService = emailStatusBlockService;
        }

        /// <summary>
        /// This is the send group used for every block status check in IsEmailAddressAllowed.
        /// </summary>
        protected abstract NotificationSendGroup NotificationSendGroup { get; }
        
        public virtual IEnumerable<EmailAddress> AllowedEmailAddresses(Guid personUid)
        {
            personContactInformationDto = personContactInformationRepository.GetContactInformation(personUid);
            if (personContactInformationDto == null)
            {
                throw new NotificationServiceException($"Unable to lookup email address for patient notification email, person not found {personUid}");
            }

            List<EmailAddress> emailAddresses = new List<EmailAddress>();
            foreach (PersonContactInformationDto.EmailContactInfo emailContactInfo in personContactInformationDto.EmailContacts)
            {
                // A null recipient or empty address is skipped before the block service is asked,
                // because && stops at the first false test.
                if (emailContactInfo.EmailRecipient != null && !string.IsNullOrEmpty(emailContactInfo.EmailRecipient.Email) &&
                    IsEmailAddressAllowed(emailContactInfo.EmailRecipient))
                {
                    emailAddresses.Add(emailContactInfo.EmailRecipient);
                }
            }

            // The list may be empty when the person has no contacts or every contact is blocked or
            // blank.
            return emailAddresses;
        }
        
        private bool IsEmailAddressAllowed(EmailAddress emailAddress)
        {
            NotificationSendGroup notificationSendGroup = NotificationSendGroup;
            // Each address makes its own block status read, so a person with three email contacts
            // causes three reads.
            return emailStatusBlockService.ReadBlockStatus(emailAddress.Email).GetBlockStatusState(notificationSendGroup).CanSend; 
        }
    }
}
