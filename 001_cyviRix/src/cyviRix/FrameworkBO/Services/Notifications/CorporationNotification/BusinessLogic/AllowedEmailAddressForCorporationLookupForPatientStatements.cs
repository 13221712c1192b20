/*
 * Finds the one email address a corporation may be sent patient statement notices at. It loads the
 * corporation's contact record, walks its email contacts in order and checks each address's block
 * status for the PatientMarketing send group. It returns the first address that can be sent to, or
 * an empty list when none can. A missing corporation raises NotificationServiceException instead
 * of returning an empty result.
 */
using System;
using System.Collections.Generic;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Email;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.CorporationNotification.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.CorporationNotification.BusinessLogic
{
    /// <summary>
    /// Registered under the "PatientMarketing" instance id, and the block check below uses that
    /// same send group.
    /// </summary>
    [InstanceType(ClassName = "AllowedEmailAddressForCorporationLookupForPatientStatements", InstanceId = "PatientMarketing")]
    public class AllowedEmailAddressForCorporationLookupForPatientStatements 
        : IAllowedEmailAddressForCorporationLookupBySendGroup
    {
        private readonly INotificationCorporationContactService notificationCorporationContactService;

        private readonly IEmailStatusBlockService emailStatusBlockService;

        /// <summary>
        /// Overwritten by every AllowedEmailAddresses call, so it only ever holds the contact
        /// record of the latest corporation looked up.
        /// </summary>
        private NotificationCorporationContactDto notificationCorporationContactDto;

        public AllowedEmailAddressForCorporationLookupForPatientStatements(
            INotificationCorporationContactService notificationCorporationContactService, IEmailStatusBlockService emailStatusBlockService)
        {
            this.notificationCorporationContactService = notificationCorporationContactService;
            this.emailStatusBlockService = emailStatusBlockService;
        }

        /// <param name="corporationUid">The corporation uid.</param>
        public IEnumerable<EmailAddress> AllowedEmailAddresses(Guid corporationUid)
        {
            // A null result means the corporation has no contact record; that is treated as an
            // error rather than as "no addresses".
            notificationCorporationContactDto = notificationCorporationContactService.GetContact(corporationUid);
            if (notificationCorporationContactDto == null)
            {
                throw new NotificationServiceException(
                    $"Unable to lookup email address for statement notification email, Corporation not found {corporationUid}");
            }

            // At most one address is returned: the loop stops at the first allowed contact, and
            // later contacts are neither checked nor included.
            foreach (var emailContactInfo in notificationCorporationContactDto.EmailContacts)
            {
                // Contacts with no recipient or a null or empty email are skipped without a
                // block-status lookup.
                if ((emailContactInfo.EmailRecipient == null) || string.IsNullOrEmpty(emailContactInfo.EmailRecipient.Email))
                {
                    continue;
                }

                if (IsEmailAddressAllowed(emailContactInfo.EmailRecipient))
                {
                    return new List<EmailAddress> { emailContactInfo.EmailRecipient };
                }
            }

            return new List<EmailAddress>();
        }

        private bool IsEmailAddressAllowed(EmailAddress emailAddress)
        {
            var sendGroup = NotificationSendGroup.PatientMarketing;
            // One block-status read per candidate address, made only until the first allowed
            // address is found.
            var emailBlockStatus = emailStatusBlockService.ReadBlockStatus(emailAddress.Email);
            return emailBlockStatus.GetBlockStatusState(sendGroup).CanSend;
        }
    }
}
