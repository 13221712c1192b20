// ReSharper disable UnusedMember.Global
namespace cyviRix.FrameworkBO.Services.Notifications.NotificationSending
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using cyviRix.Framework.Exceptions;
    using cyviRix.Framework.Types;
    using cyviRix.Framework.Util;
    using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
    using cyviRix.FrameworkBO.Services.Notifications.Models;

    /// <summary>
    /// Notification sending service, which sends notifications to different kind of recipients.
    /// <seealso cref="INotificationSendingService" />
    /// <para>
    /// Patients <see cref="PatientNotificationRequestCreator" />
    /// </para>
    /// <para>
    /// AccountResponsiblePartys <see cref="AccountResponsiblePartyNotificationRequestCreator" />
    /// </para>
    /// </summary>
    public class NotificationSendingService : INotificationSendingService
    {
        /// <summary>
        /// Notification senders used to send Notifications, with use of <see cref="System.Linq"/> and <see cref="INotificationSender.RecipientBaseType"/> the correct instance is initialized.
        /// </summary>
        private readonly IEnumerable<INotificationSender> notificationSenders;

        /// <summary>
        /// Creates instance
        /// </summary>
        /// <param name="notificationSenders">Notification senders used to send Notifications, with use of <see cref="System.Linq"/> and <see cref="INotificationSender.RecipientBaseType"/> the correct instance is initialized.</param>
        public NotificationSendingService(IEnumerable<INotificationSender> notificationSenders)
        {
            this.notificationSenders = notificationSenders;
        }

        /// <summary>
        /// Method to send a notification
        /// </summary>
        /// <param name="request">
        /// Notification Request 
        /// <para>
        /// Use a Helper class such as <see cref="PatientNotificationRequestCreator"/> or <see cref="AccountResponsiblePartyNotificationRequestCreator"/> to build the NotificationRequest.
        /// </para>
        /// </param>
        public NotificationStatus SendNotification(NotificationRequest request)
        {
            // Routing depends only on the recipient's base type, so a request built without a base
            // identifier throws here.
            var baseType = this.GetRecipientBaseType(request);
            var notificationSender = this.GetInstance(baseType);
            if (notificationSender != null)
            {
                return notificationSender.SendNotification(request);
            }

            // Reached when no registered sender handles this base type.
            throw new NotImplementedException($"{baseType.GetDescription()}");
        }

        /// <summary>
        /// Get the type of the recipient of the Notification
        /// </summary>
        /// <param name="request">Request with information of the notification</param>
        /// <returns>
        /// <para>
        /// The base.
        /// </para>
        /// </returns>
        private PrmEntityBaseIdentifierType GetRecipientBaseType(NotificationRequest request)
        {
            return request.Details.NotificationRecipientIdentifier.PrmEntityBaseIdentifier.BaseType;
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name="recipientBaseType">Type of the recipient.</param>
        /// <returns>The notification sender for the recipient type, or null if none</returns>
        private INotificationSender GetInstance(PrmEntityBaseIdentifierType recipientBaseType)
        {
            // If several senders share a base type, the first in injection order is used.
            return this.notificationSenders.FirstOrDefault(ns => ns.RecipientBaseType == recipientBaseType);
        }
    }
}
