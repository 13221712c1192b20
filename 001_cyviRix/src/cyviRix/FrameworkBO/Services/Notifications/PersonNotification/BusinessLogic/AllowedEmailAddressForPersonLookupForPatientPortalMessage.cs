/*
 * Finds the email addresses of a person that may receive patient portal messages. It loads the
 * person's contact information, skips entries with no address, and keeps each address whose block
 * status allows sending for the PatientPortalMessage group. All qualifying addresses are returned
 * in contact order. The factory selects this class through its InstanceType attribute.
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
    /// The factory parses InstanceId into a NotificationSendGroup, so this text must stay equal to
    /// the enum member name PatientPortalMessage.
    /// </summary>
    [InstanceType(ClassName = "AllowedEmailAddressForPersonLookupForPatientPortalMessage", InstanceId = "PatientPortalMessage")]
    public class AllowedEmailAddressForPersonLookupForPatientPortalMessage : IAllowedEmailAddressForPersonLookupBySendGroup
    {
        private readonly IPersonContactInformationRepository personContactInformationRepository;
        private readonly IEmailStatusBlockService emailStatusBlockService;

        /// <summary>
        /// Holds the contact data from the most recent AllowedEmailAddresses call; each call
        /// overwrites it.
        /// </summary>
        private PersonContactInformationDto personContactInformationDto;

        public AllowedEmailAddressForPersonLookupForPatientPortalMessage(IPersonContactInformationRepository personContactInformationRepository, IEmailStatusBlockService emailStatusBlockService)
        {
            this.personContactInformationRepository = personContactInformationRepository;
            this.emailStatusBlockService = emailStatusBlockService;
        }

        /// <summary>
        /// Throws NotificationServiceException when the repository returns null for the person;
        /// otherwise returns a list, which is empty when no address qualifies.
        /// </summary>
        public IEnumerable<EmailAddress> AllowedEmailAddresses(Guid personUid)
        {
            this.personContactInformationDto = personContactInformationRepository.GetContactInformation(personUid);

            if (this.personContactInformationDto == null)
            {
                throw new NotificationServiceException(string.Format("Unable to lookup email address for patient portal notification email, person not found {0}", personUid));
            }

            var allowedEmailAddresses = new List<EmailAddress>();

            foreach (PersonContactInformationDto.EmailContactInfo contactInfo in personContactInformationDto.EmailContacts)
            {
                // The null and empty checks come first and short-circuit, so the block service is
                // asked only about non-blank addresses. Example: contacts [null recipient, "", a,
                // blocked b] give [a].
                if (contactInfo.EmailRecipient != null && !string.IsNullOrEmpty(contactInfo.EmailRecipient.Email) && IsEmailAddressAllowed(contactInfo.EmailRecipient))
                {
                    allowedEmailAddresses.Add(contactInfo.EmailRecipient);
                }
            }

            return allowedEmailAddresses;
        }

        private bool IsEmailAddressAllowed(EmailAddress emailAddress)
        {
            // The block status is read for the patient portal group.
            NotificationSendGroup sendGroup = NotificationSendGroup.PatientPortalMessage;
            // Block status is read per address string and then narrowed to the group, so an
            // address blocked for another group can still receive these messages.
            EmailBlockStatus blockStatus = emailStatusBlockService.ReadBlockStatus(emailAddress.Email);
            return blockStatus.GetBlockStatusState(sendGroup).CanSend;
        }
    }
}
