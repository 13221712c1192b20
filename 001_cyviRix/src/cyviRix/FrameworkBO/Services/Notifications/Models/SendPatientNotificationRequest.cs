using System;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    /// <summary>
    /// Request to notify one patient by e-mail and/or text, as configured.
    /// </summary>
    public class SendPatientNotificationRequest
    {
        public SendPatientNotificationRequest()
        {
            // Starts with an empty callback definition so callers need not create one.
            NotificationEventCallbackDefinition = new NotificationEventCallbackDefinition();
        }

        public string EmailSubject { get; set; }

        public Guid FormattingTemplateId { get; set; }

        public NotificationEventCallbackDefinition NotificationEventCallbackDefinition { get; set; }

        public Guid PatientUid { get; set; }

        public bool SendEmailIfConfigured { get; set; }

        public NotificationSendGroup SendGroup { get; set; }

        /// <summary>
        /// There are areas where sendingPrmUserUid is supplied as Guid.Empty.
        /// Hundreds of Notifications would fail to be created if this validation was set.
        /// Known examples are in the P1EmailService PatientReferralStatus.
        /// </summary>
        public Guid SendingPrmUserUid { get; set; }

        public bool SendSmsIfConfigured { get; set; }
    }
}
