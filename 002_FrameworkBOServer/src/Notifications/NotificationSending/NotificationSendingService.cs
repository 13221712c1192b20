/*
 * Routes a notification request to the injected sender whose RecipientBaseType matches the base
 * type of the request's recipient, and returns that sender's status.
 */
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Framework.Types;
using cyviRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBO.Server.Notifications.NotificationSending
{
    // #############################################
    public class NotificationSendingService : INotificationSendingService
    {
        /// <summary>
        /// Holds every registered sender implementation; the order of this sequence decides which
        /// one wins when two claim the same base type.
        /// </summary>
        private readonly IEnumerable<INotificationSender> notificationSenders;

        // ########################################################################
            public NotificationSendingService(IEnumerable<INotificationSender> notificationSenders)
        {
            this.notificationSenders = notificationSenders;
        }

        // #########################################################################
        public NotificationStatus SendNotification(NotificationRequest request)
        {
            PrmEntityBaseIdentifierType recipientBaseType = GetRecipientBaseType(request);
            var notificationSender = GetInstance(recipientBaseType);

            if(notificationSender != null)
            {
                return notificationSender.SendNotification(request);
            }

            // Reached when no sender matches, including when the collection is empty; the
            // exception message is the description text of the enum value.
            throw new NotImplementedException(EnumExtensions.GetDescription(recipientBaseType));
        }

        // ########################################################################################
        private PrmEntityBaseIdentifierType GetRecipientBaseType(NotificationRequest request)
        {
            // Follows Details, then the recipient identifier, then its base identifier; a null
            // anywhere along this chain throws NullReferenceException.
            return request.Details.NotificationRecipientIdentifier.PrmEntityBaseIdentifier.BaseType;
        }

        // ##############################################################################################
        private INotificationSender GetInstance(PrmEntityBaseIdentifierType recipientBaseType)
        {
            // Scans the senders in order and returns the first match or null, and SendNotification
            // turns null into the exception above.
            return notificationSenders.FirstOrDefault(ns => ns.RecipientBaseType == recipientBaseType);
        }
    }
}
