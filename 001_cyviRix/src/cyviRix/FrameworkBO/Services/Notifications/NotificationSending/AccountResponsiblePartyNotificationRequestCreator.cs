namespace cyviRix.FrameworkBO.Services.Notifications.NotificationSending
{
    using System;
    using System.Collections.Generic;

    using cyviRix.Framework.Types;
    using cyviRix.FrameworkBO.FormattingTemplates;
    using cyviRix.FrameworkBO.Repositories.Interfaces;
    using cyviRix.FrameworkBO.Repositories.Models;
    using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
    using cyviRix.FrameworkBO.Services.Notifications.Models;
    using cyviRix.FrameworkBO.Services.DocumentGeneration.Models;

    /// <summary>
    /// Class used to create the <see cref="NotificationRequest"/> to be passed to <see cref="INotificationSendingService.SendNotification"/>
    /// </summary>
    public class AccountResponsiblePartyNotificationRequestCreator : IAccountResponsiblePartyNotificationRequestCreator
    {
        /// <summary>
        /// Mapper used to map <see cref="FormattingTemplateIdentifier"/> to and from <see cref="NotificationFormattingTemplateIdentifier"/>
        /// </summary>
        private readonly INotificationTemplateFinder notificationTemplateFinder;

        /// <summary>
        /// Repository used to get details of the AccountResponsibleParty
        /// </summary>
        private readonly IAccountResponsiblePartyRepository responsiblePartyRepository;

        /// <summary>
        /// Creates instance
        /// </summary>
        /// <param name="responsiblePartyRepository">Repository used to get details of the AccountResponsibleParty</param>
        /// <param name="notificationTemplateFinder">Mapper used to map <see cref="FormattingTemplateIdentifier"/> to and from <see cref="NotificationFormattingTemplateIdentifier"/></param>
        public AccountResponsiblePartyNotificationRequestCreator(IAccountResponsiblePartyRepository responsiblePartyRepository, INotificationTemplateFinder notificationTemplateFinder)
        {
            this.responsiblePartyRepository = responsiblePartyRepository;
            this.notificationTemplateFinder = notificationTemplateFinder;
        }

        /// <summary>
        /// Method to create a Notification Request for a AccountResponsibleParty
        /// </summary>
        /// <param name="accountResponsiblePartyUid">AccountResponsibleParty to send notification to</param>
        /// <param name="formattingTemplateId">Template identifier used for formatting the RTF content</param>
        /// <param name="sendingPrmUserUid">User uid of the user doing the sending</param>
        /// <param name="sendGroup">
        /// sendGroup the group for sending the notification, used for checking unsubscribe
        /// </param>
        /// <param name="notificationEventCallbackDefinition">Callback definition for a callback when notification Sent/Fails, can be null.</param>
        /// <param name="sendEmailIfConfigured">True to attempt to send via email if patient is configured to receiver via email, false to disallow (no email will be sent)</param>
        /// <param name="sendSmsIfConfigiured">True to attempt to send via Sms if patient is configured to receiver via Sms, false to disallow (no Sms will be sent)</param>
        /// <param name="emailSubject">Subject of email</param>
        /// <param name="instanceUids">Objects used for formatting both Rtf and plain text</param>
        /// <returns>The notification request</returns>
        public NotificationRequest CreateRequest(
            Guid accountResponsiblePartyUid,
            FormattingTemplateIdentifier formattingTemplateId, 
            Guid sendingPrmUserUid, 
            NotificationSendGroup sendGroup,
            NotificationEventCallbackDefinition notificationEventCallbackDefinition,
            bool sendEmailIfConfigured, 
            bool sendSmsIfConfigiured, 
            string emailSubject,
            List<SerializeableInstanceUidWithObjectType> instanceUids = null)
        {
            // Both the RTF and plain-text template identifiers come from the single formatting
            // template passed in.
            var notificationFormattingttemplateIdentifier = this.notificationTemplateFinder.GetNotificationTemplateIdentifiers(formattingTemplateId);
            var rtfFormattingtemplateIdentifier = notificationFormattingttemplateIdentifier.Rtf;

            // Text version is currently used for SMS messages
            var textFormattingTemplateId = notificationFormattingttemplateIdentifier.Text;

            Guid baseId;
            PrmEntityBaseIdentifierType baseType;

            // The party must exist; a missing record fails before any request is built.
            var accountResponsibleParty = this.responsiblePartyRepository.Read(accountResponsiblePartyUid);

            if (accountResponsibleParty == null)
            {
                throw new InvalidOperationException($"Unable to read AccountResponsibleParty {accountResponsiblePartyUid}");
            }

            // A person takes precedence over a corporation when both uids are set; the base type
            // decides which notification sender handles the request.
            if (accountResponsibleParty.PersonUid != Guid.Empty)
            {
                baseId = accountResponsibleParty.PersonUid;
                baseType = PrmEntityBaseIdentifierType.Person;
            }
            else if (accountResponsibleParty.CorporationUid != Guid.Empty)
            {
                baseId = accountResponsibleParty.CorporationUid;
                baseType = PrmEntityBaseIdentifierType.Corporation;
            }
            else
            {
                // A party with neither a person nor a corporation cannot be routed to a sender, so
                // it is rejected here.
                throw new InvalidOperationException($"Unable to send Notification for AccountResponsibleParty {accountResponsiblePartyUid} neither PersonUid nor CorporationUid is configured.");
            }

            var request = new NotificationRequest
            {
                Details =
                {
                    NotificationRecipientIdentifier = 
                        new PrmEntityIdentifier(
                            accountResponsiblePartyUid,
                            PrmEntityIdentifierType.AccountResponsibleParty,
                            new PrmEntityBaseIdentifier(baseId, baseType)),
                    SendingPrmUserUid = sendingPrmUserUid,
                    SendGroup = sendGroup,
                    DocumentGenerationDetails =
                        new DocumentGenerationDetailsDto
                        {
                            RtfFormattingTemplateId = rtfFormattingtemplateIdentifier,
                            TextFormattingTemplateId = textFormattingTemplateId,
                            InstanceUidsForFormattingInterpreter = instanceUids
                        }
                    },
                Content =
                {
                    Subject = emailSubject
                },
                Permissions =
                {
                    SendEmailIfConfigured = sendEmailIfConfigured,
                    SendSmsIfConfigiured = sendSmsIfConfigiured
                }
            };

            // The callback is assigned only when given, so any default the request sets for it is
            // kept for a null argument.
            if (notificationEventCallbackDefinition != null)
            {
                request.Details.EventCallbackDefinition = notificationEventCallbackDefinition;
            }

            return request;
        }
    }
}
