/*
 * The constructor fills the three reference-typed members, so a new instance can be filled in
 * place without null checks. SendingPrmUserUid starts as Guid.Empty, and SendGroup keeps its
 * type's default until set. Because the class is Serializable, every member type must also be
 * serializable for it to serialize.
 */
using System;
using cyviRix.Framework.Types;
using cyviRix.FrameworkBO.Services.DocumentGeneration.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    /// <summary>
    /// Recipient, sender, send group, templates and callback of a notification; travels with each queued message.
    /// </summary>
    [Serializable]
    public class NotificationDetails
    {
        /// <summary>
        /// Setting any of these to null later undoes this, and nothing here recreates them.
        /// </summary>
        public NotificationDetails()
        {
            NotificationRecipientIdentifier = new PrmEntityIdentifier();
            DocumentGenerationDetails = new DocumentGenerationDetailsDto();
            EventCallbackDefinition = new NotificationEventCallbackDefinition();
        }

        public PrmEntityIdentifier NotificationRecipientIdentifier { get; set; }

        public Guid SendingPrmUserUid { get; set; }

        public NotificationSendGroup SendGroup { get; set; }

        public DocumentGenerationDetailsDto DocumentGenerationDetails { get; set; }

        public NotificationEventCallbackDefinition EventCallbackDefinition { get; set; }
    }
}
