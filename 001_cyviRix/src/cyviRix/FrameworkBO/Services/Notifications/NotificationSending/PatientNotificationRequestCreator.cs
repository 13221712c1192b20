// ReSharper disable SuspiciousTypeConversion.Global
namespace cyviRix.FrameworkBO.Services.Notifications.NotificationSending
{
    using System;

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
    public class PatientNotificationRequestCreator : IPatientNotificationRequestCreator
    {
        /// <summary>
        /// Mapper used to map <see cref="FormattingTemplateIdentifier"/> to and from <see cref="NotificationFormattingTemplateIdentifier"/>
        /// </summary>
        private readonly INotificationTemplateFinder notificationTemplateFinder;

        /// <summary>
        /// Creates instance
        /// </summary>
        /// <param name="notificationTemplateFinder">Mapper used to map <see cref="FormattingTemplateIdentifier"/> to and from <see cref="NotificationFormattingTemplateIdentifier"/></param>
        public PatientNotificationRequestCreator(INotificationTemplateFinder notificationTemplateFinder)
        {
            this.notificationTemplateFinder = notificationTemplateFinder;
        }

        /// <summary>
        /// Method to create a Notification Request for a Patient
        /// </summary>
        /// <param name="patientUid">Patient to send notification to</param>
        /// <param name="formattingTemplateId">Template identifier used for formatting the RTF content</param>
        /// <param name="sendingPrmUserUid">User uid of the user doing the sending</param>
        /// <param name="sendGroup">
        /// sendGroup the group for sending the notification, used for checking unsubscribe
        /// </param>
        /// <param name="notificationEventCallbackDefinition">Callback definition for a callback when notification Sent/Fails, can be null.</param>
        /// <param name="sendEmailIfConfigured">True to attempt to send via email if patient is configured to receiver via email, false to disallow (no email will be sent)</param>
        /// <param name="sendSmsIfConfigured">True to attempt to send via Sms if patient is configured to receiver via Sms, false to disallow (no Sms will be sent)</param>
        /// <param name="emailSubject">Subject of email</param>
        /// <returns>The notification request</returns>
        public NotificationRequest CreateRequest(
            Guid patientUid,
            FormattingTemplateIdentifier formattingTemplateId, 
            Guid sendingPrmUserUid, 
            NotificationSendGroup sendGroup,
            NotificationEventCallbackDefinition notificationEventCallbackDefinition,
            bool sendEmailIfConfigured, 
            bool sendSmsIfConfigured, 
            string emailSubject)
        {
            // An empty uid is rejected because the request would not identify a patient.
            if (patientUid == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(patientUid), "PatientUid is required when sending a Notification");
            }

            var notificationTemplateIdentifiers = this.notificationTemplateFinder.GetNotificationTemplateIdentifiers(formattingTemplateId);
            var rtfFormattingtemplateIdentifier = notificationTemplateIdentifiers.Rtf;

            // Text version is currently used for SMS messages
            var textFormattingTemplateId = notificationTemplateIdentifiers.Text;

            var request = new NotificationRequest
            {
                Details =
                {
                    NotificationRecipientIdentifier = new PrmEntityIdentifier(patientUid,PrmEntityIdentifierType.Patient),
                    SendingPrmUserUid = sendingPrmUserUid,
                    SendGroup = sendGroup,
                    DocumentGenerationDetails =
                        new DocumentGenerationDetailsDto
                        {
                            RtfFormattingTemplateId = rtfFormattingtemplateIdentifier,
                            TextFormattingTemplateId = textFormattingTemplateId
                        }
                },
                Content =
                {
                    Subject = emailSubject
                },
                Permissions =
                {
                    SendEmailIfConfigured = sendEmailIfConfigured,
                    SendSmsIfConfigiured = sendSmsIfConfigured
                }
            };

            // Assigned only when given, so a null argument keeps the request's own default.
            if (notificationEventCallbackDefinition != null)
            {
                request.Details.EventCallbackDefinition = notificationEventCallbackDefinition;
            }

            return request;
        }
    }
}
