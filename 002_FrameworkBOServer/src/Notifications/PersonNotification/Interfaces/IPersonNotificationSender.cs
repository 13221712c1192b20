/*
 * Declares a person notification sender identified by SendType. It pairs IsSendNeeded for a
 * request with SendMessage, which returns a sequence of SendStatus values.
 */
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.PersonNotification.Interfaces
{
    public interface IPersonNotificationSender
    {
        string SendType { get; }
        bool IsSendNeeded(NotificationRequest notificationRequest);
        IEnumerable<SendStatus> SendMessage(NotificationRequest notificationRequest);
    }
}
