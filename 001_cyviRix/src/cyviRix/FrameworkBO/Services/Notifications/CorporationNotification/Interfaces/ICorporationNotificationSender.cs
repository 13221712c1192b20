using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.CorporationNotification.Interfaces
{
    /// <summary>
    /// Defines the contract that all corporation notification senders need to implement.
    /// </summary>
    public interface ICorporationNotificationSender
    {
        /// <summary>
        /// The send type will be used as a Dictionary key. See
        /// AppsService.NotificationNotificationToSendTypeMap.
        /// </summary>
        string SendType { get; }

        /// <summary>
        /// Indicates if a send is needed.
        /// </summary>
        bool IsSendNeeded(NotificationRequest notificationRequest);

        /// <summary>
        /// Implements the sending of the event
        /// </summary>
        IEnumerable<SendStatus> SendMessage(NotificationRequest notificationRequest);
    }
}
