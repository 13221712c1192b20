/*
 * Finds which email addresses a corporation notification may be sent to, using a lookup chosen by
 * send group. The dispatcher takes a lookup from a collection keyed by NotificationSendGroup and
 * passes the corporation id on to it. The lookup marked with instance id "PatientMarketing" reads
 * the corporation's contact record and walks its email contacts in order. It returns a one-item
 * list holding the first address that has text and that the block-status service allows for
 * PatientMarketing mail, or an empty list if none qualifies. A missing contact record raises
 * NotificationServiceException.
 */
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.Notifications.CorporationNotification.BusinessLogic
{
    using FrameworkBO.Server.Notifications.CorporationNotification.Interfaces;
    using cyviRix.Framework.CustomAttributes;
    using cyviRix.Framework.Exceptions;
    using cyviRix.Framework.Types;
    using cyviRix.FrameworkBO.Repositories.Interfaces;
    using cyviRix.FrameworkBO.Services.Email.Interfaces;
    using cyviRix.FrameworkBO.Services.Email.Models;
    using cyviRix.FrameworkBO.Services.Notifications.Models;
    using cyviRix.FrameworkBO.Util.ServiceUtils;

    public sealed class AllowedEmailAddressForCorporationDispatcher :
        IAllowedEmailAddressForCorporationDispatcher
    {
        /// <summary>
        /// Holds one lookup per send group. Find picks the lookup on every call, so the lookup in
        /// use depends only on the group passed in.
        /// </summary>
        private readonly IServiceInstanceCollectionWithEnumId<IAllowedEmailAddressForCorporationLookupBySendGroup, NotificationSendGroup> serviceInstanceCollection;

        public AllowedEmailAddressForCorporationDispatcher(IServiceInstanceCollectionWithEnumId<IAllowedEmailAddressForCorporationLookupBySendGroup,
            NotificationSendGroup> serviceInstanceCollection)
        {
            this.serviceInstanceCollection = serviceInstanceCollection;
        }

        public IEnumerable<EmailAddress> AllowedEmailAddresses(
            NotificationSendGroup sendGroup,
            Guid corporationUid)
        {
            // The chosen lookup's result is returned as is; nothing is filtered or cached here.
            return serviceInstanceCollection.Find(sendGroup).AllowedEmailAddresses(corporationUid);
        }
    }

    [InstanceType(ClassName = nameof(AllowedEmailAddressForCorporationLookupForPatientStatements), InstanceId = "PatientMarketing")]
    public class AllowedEmailAddressForCorporationLookupForPatientStatements :
        IAllowedEmailAddressForCorporationLookupBySendGroup
    {
        private readonly INotificationCorporationContactService notificationCorporationContactService;
        private readonly IEmailStatusBlockService emailStatusBlockService;
        /// <summary>
        /// Overwritten by each AllowedEmailAddresses call, so this state is shared between calls on
        /// one instance and only the last contact read is kept.
        /// </summary>
        private cyviRix.FrameworkBO.Repositories.Models.NotificationCorporationContactDto notificationCorporationContactDto;

        public AllowedEmailAddressForCorporationLookupForPatientStatements(
            INotificationCorporationContactService notificationCorporationContactService,
            IEmailStatusBlockService emailStatusBlockService)
        {
            this.notificationCorporationContactService = notificationCorporationContactService;
            this.emailStatusBlockService = emailStatusBlockService;
        }

        public IEnumerable<EmailAddress> AllowedEmailAddresses(Guid corporationUid)
        {
            notificationCorporationContactDto = notificationCorporationContactService.GetContact(corporationUid);

            // An unknown corporation is an error rather than an empty result, and the message
            // carries the corporation id.
            if (notificationCorporationContactDto is null)
            {
                throw new NotificationServiceException(
                    string.Format("Unable to lookup email address for statement notification email, Corporation not found {0}", corporationUid));
            }

            foreach (cyviRix.FrameworkBO.Repositories.Models.NotificationCorporationContactDto.EmailContactInfo emailAddress in
                notificationCorporationContactDto
                .EmailContacts)
            {
                // Null recipients and empty addresses are skipped before the block check, so
                // ReadBlockStatus is only asked about addresses that have text.
                if (emailAddress.EmailRecipient != null &&
                    !string.IsNullOrEmpty(emailAddress.EmailRecipient.Email) &&
                    IsEmailAddressAllowed(emailAddress.EmailRecipient))
                {
                    // Returns on the first match, so at most one address comes back. Example:
                    // contacts [null recipient, a@x blocked, b@x allowed, c@x allowed] give [b@x].
                    return new List<EmailAddress>
                    {
                        emailAddress.EmailRecipient,
                    };
                }
            }

            return new List<EmailAddress>();
        }

        private bool IsEmailAddressAllowed(EmailAddress emailAddress)
        {
            // The block status is always checked for PatientMarketing in this lookup, whatever
            // group the dispatcher was called with.
            const NotificationSendGroup sendGroup = NotificationSendGroup.PatientMarketing;
            return emailStatusBlockService.ReadBlockStatus(emailAddress.Email).GetBlockStatusState(sendGroup).CanSend;
        }
    }
}
