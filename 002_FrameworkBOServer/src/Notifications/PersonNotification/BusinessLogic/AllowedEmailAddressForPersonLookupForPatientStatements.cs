/*
 * Finds the single email address to use for a required patient-statement notification. It loads
 * the person's contact information and throws NotificationServiceException if none is found. It
 * then walks the email contacts in stored order, skipping those without an address, and returns
 * the first whose block status allows the PatientStatements group. Unlike the marketing lookup, no
 * per-address preference or global opt-in is consulted.
 */
using System;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using FrameworkBO.Server.Notifications.PersonNotification.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using Repositories = cyviRix.FrameworkBO.Repositories.Models;
using System.Collections.Generic;

namespace FrameworkBO.Server.Notifications.PersonNotification.BusinessLogic
{
    /// <summary>
    /// For required notification send groups.
    /// e.g. PatientStatements
    /// </summary>
    [InstanceType(ClassName = "AllowedEmailAddressForPersonLookupForPatientStatements",
        InstanceId = "PatientStatements")]
    public class AllowedEmailAddressForPersonLookupForPatientStatements : IAllowedEmailAddressForPersonLookupBySendGroup
    {
        private readonly IPersonContactInformationRepository personContactInformationRepository;
        private readonly IEmailStatusBlockService emailStatusBlockService;
        /// <summary>
        /// Replaced by every AllowedEmailAddresses call and read only there.
        /// </summary>
        private global::cyviRix.FrameworkBO.Repositories.Models.PersonContactInformationDto personContactInformationDto;

        public AllowedEmailAddressForPersonLookupForPatientStatements(IPersonContactInformationRepository personContactInformationRepository, IEmailStatusBlockService emailStatusBlockService)
        {
            this.personContactInformationRepository = personContactInformationRepository;
            this.emailStatusBlockService = emailStatusBlockService;
        }

        public IEnumerable<EmailAddress> AllowedEmailAddresses(Guid personUid)
        {
            personContactInformationDto = personContactInformationRepository.GetContactInformation(personUid);
            if (personContactInformationDto == null)
            {
                throw new NotificationServiceException(
                    $"Unable to lookup email address for statement notification email, person not found {personUid}");
            }
            
            // Order matters here. With contacts A (no address), B (blocked), C (sendable) and D
            // (sendable), the result is a list holding only C.
            foreach (var email in personContactInformationDto.EmailContacts)
            {
                if (email.EmailRecipient == null ||
                    string.IsNullOrEmpty(email.EmailRecipient.Email))
                {
                    continue;
                }

                if (IsEmailAddressAllowed(email.EmailRecipient))
                {
                    // Stops at the first match, so the result holds at most one address.
                    return new List<EmailAddress> { email.EmailRecipient };
                }
            }

            // Returns an empty list, not null, when no contact qualifies, including when the
            // contact list is empty.
            return new List<EmailAddress>();
        }

        private bool IsEmailAddressAllowed(EmailAddress emailAddress)
        {
            var sendGroupKey = NotificationSendGroup.PatientStatements;
            return emailStatusBlockService.ReadBlockStatus(emailAddress.Email).GetBlockStatusState((sendGroupKey)).CanSend;
        }
    }
}
