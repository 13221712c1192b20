using cyviRix.Framework.Types;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    /// <summary>
    /// Request to notify an account responsible party by e-mail and/or text, as configured.
    /// </summary>
    public class SendResponsiblePartyNotificationRequest
    {
        public SendResponsiblePartyNotificationRequest()
        {
            NotificationEventCallbackDefinition = new NotificationEventCallbackDefinition();
            // Both members start empty, not null, so callers can add to them straight away.
            InstanceUids = new List<SerializeableInstanceUidWithObjectType>();
        }

        /// <summary>
        /// Account Responsible Party objects to target
        /// </summary>
        public Guid AccountResponsiblePartyUid { get; set; }

        public string EmailSubject { get; set; }

        public Guid FormattingTemplateId { get; set; }

        /// <summary>
        /// Objects linked to the notification, each with its uid and object type.
        /// </summary>
        public List<SerializeableInstanceUidWithObjectType> InstanceUids { get; set; }

        public NotificationEventCallbackDefinition NotificationEventCallbackDefinition { get; set; }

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
