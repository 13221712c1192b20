/*
 * Finds the one email address a person should receive statement notifications at. It loads the
 * person's contact information and walks the email contacts in order. It returns the first
 * non-blank address whose block status allows sending for the PatientStatements group, and
 * otherwise returns an empty list. The factory selects this class through its InstanceType
 * attribute.
 */
using System;
using System.Collections.Generic;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Email;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Services.Notifications.PersonNotification.Interfaces;

namespace cyviRix.FrameworkBO.Services.Notifications.PersonNotification.BusinessLogic
{
    /// <summary>
    /// InstanceId must parse as the NotificationSendGroup member PatientStatements for the factory
    /// to pick this lookup.
    /// </summary>
    [InstanceType(ClassName = "AllowedEmailAddressForPersonLookupForPatientStatements", InstanceId = "PatientStatements")]
    public class AllowedEmailAddressForPersonLookupForPatientStatements : IAllowedEmailAddressForPersonLookupBySendGroup
    {
        private readonly IPersonContactInformationRepository personContactInformationRepository;
        private readonly IEmailStatusBlockService emailStatusBlockService;

        /// <summary>
        /// Overwritten with the loaded contact data on each call.
        /// </summary>
        private PersonContactInformationDto personContactInformationDto;

        public AllowedEmailAddressForPersonLookupForPatientStatements(IPersonContactInformationRepository personContactInformationRepository, IEmailStatusBlockService emailStatusBlockService)
        {
            this.personContactInformationRepository = personContactInformationRepository;
            this.emailStatusBlockService = emailStatusBlockService;
        }

        /// <summary>
        /// Throws NotificationServiceException when the person has no contact information.
        /// </summary>
        public IEnumerable<EmailAddress> AllowedEmailAddresses(Guid personUid)
        {
            this.personContactInformationDto = personContactInformationRepository.GetContactInformation(personUid);

            if (this.personContactInformationDto == null)
            {
                throw new NotificationServiceException(string.Format("Unable to lookup email address for statement notification email, person not found {0}", personUid));
            }

            // Stops at the first qualifying contact, so the result never holds more than one
            // address. Example: contacts [blank, blocked a, b, c] give [b], and c is never checked
            // against the block service.
            foreach (PersonContactInformationDto.EmailContactInfo contactInfo in personContactInformationDto.EmailContacts)
            {
                if (contactInfo.EmailRecipient != null && !string.IsNullOrEmpty(contactInfo.EmailRecipient.Email) && IsEmailAddressAllowed(contactInfo.EmailRecipient))
                {
                    return new List<EmailAddress> { contactInfo.EmailRecipient };
                }
            }

            // When nothing qualifies, the result is an empty list, not null.
            return new List<EmailAddress>();
        }

        private bool IsEmailAddressAllowed(EmailAddress emailAddress)
        {
            // Only the PatientStatements state of the address's block status decides whether it is
            // allowed.
            NotificationSendGroup sendGroup = NotificationSendGroup.PatientStatements;
            EmailBlockStatus blockStatus = emailStatusBlockService.ReadBlockStatus(emailAddress.Email);
            return blockStatus.GetBlockStatusState(sendGroup).CanSend;
        }
    }
}
