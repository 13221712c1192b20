/*
 * Declares a notification sender identified by SendType. It exposes IsSendNeeded for a request
 * alongside SendMessage, which returns a sequence of SendStatus values.
 */
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.CorporationNotification.Interfaces
{
    public interface ICorporationNotificationSender
    {
        string SendType { get; }
        bool IsSendNeeded(NotificationRequest notificationRequest);
        IEnumerable<SendStatus> SendMessage(NotificationRequest notificationRequest);
    }
}
