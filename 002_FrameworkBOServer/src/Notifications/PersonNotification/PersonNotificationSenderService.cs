/*
 * Sends a person-targeted notification request through every registered person sender that reports
 * it needs to handle it, and gathers their send statuses into one NotificationStatus.
 * SendNotification sets up notification logging, validates the request, runs the senders, then
 * calls RollupStatuses on the collected results. Senders are evaluated lazily in registration
 * order. The request's AbortOnError permission stops processing at the first failed status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Framework.Types;
using FrameworkBO.Server.Notifications.PersonNotification.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;

namespace FrameworkBO.Server.Notifications.PersonNotification
{
    /// <summary>
    /// Look at the NotificationRequest object and send to all senders that support the request's destination (recipient).
    /// NOTE: The design is to have multiple senders for a given destination.
    /// </summary>
    public class PersonNotificationSenderService : INotificationSender
    {
        private readonly IEnumerable<IPersonNotificationSender> personNotificationSenders;
        private readonly INotificationLoggerSetup notificationLoggerSetup;

        public PersonNotificationSenderService(
            IEnumerable<IPersonNotificationSender> personNotificationSenders,
            INotificationLoggerSetup notificationLoggerSetup)
        {
            this.personNotificationSenders = personNotificationSenders;
            this.notificationLoggerSetup = notificationLoggerSetup;
        }

        /// <summary>
        /// Tells callers that this sender handles requests whose recipient is a Person entity.
        /// </summary>
        public PrmEntityBaseIdentifierType RecipientBaseType
        {
            get { return PrmEntityBaseIdentifierType.Person; }
        }

        public NotificationStatus SendNotification(NotificationRequest request)
        {
            // Runs before validation and before NotificationLogger.Current is used below.
            notificationLoggerSetup.Setup();

            NotificationStatus notificationStatus = new NotificationStatus();
            ValidateRequest(request);

            NotificationLogger.Current.Info("PersonNotificationSenderService: SendNotification " +
                                            request.Details.NotificationRecipientIdentifier +
                                            " - begin");

            SendAllNotifications(request, notificationStatus);

            // Called even when no sender produced a status, in which case the SendStatues list is
            // empty.
            notificationStatus.RollupStatuses();

            NotificationLogger.Current.Info(
                "PersonNotificationSenderService: SendNotification - done");
            return notificationStatus;
        }

        private void SendAllNotifications(NotificationRequest request, NotificationStatus status)
        {
            // The query is lazy: a sender's IsSendNeeded and SendMessage run only when the loop
            // reaches it, so breaking out also skips every later sender. A sender may return
            // several statuses, and they are flattened here.
            foreach (SendStatus sendStatus in personNotificationSenders
                .Where(sender => sender.IsSendNeeded(request))
                .Select(sender => sender.SendMessage(request))
                .SelectMany((sendStatuses => sendStatuses)))
            {
                if (sendStatus.IsSuccess)
                {
                    sendStatus.SetQueued();
                }

                // Failed statuses are recorded too, including the one that triggers an abort, so
                // the caller sees the failure.
                status.SendStatues.Add(sendStatus);
                if (!sendStatus.IsSuccess && request.Permissions.AbortOnError)
                {
                    break;
                }
            }
        }

        private void ValidateRequest(NotificationRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request",
                    "PersonNotificationSenderService - NotificationRequest is required.");
            }

            if (request.Details.NotificationRecipientIdentifier.PrmEntityBaseIdentifier.GetPersonUid() ==
                System.Guid.Empty)
            {
                throw new ArgumentException(
                    "PersonNotificationSenderService - PersonUid is required.");
            }

            if (!request.Details.SendGroup.IsValid())
            {
                throw new ArgumentException(
                    "PersonNotificationSenderService - SendGroup is required.");
            }

            // Either content form is enough. For example, text-only content passes, and only a
            // request with neither HTML nor text content throws.
            if (NotificationRequest.IsHtmlContentAvailable(request) ||
                NotificationRequest.IsTextContentAvailable(request))
            {
                return;
            }

            throw new ArgumentException(
                "PersonNotificationSenderService - Either 1) HTML or Text FormattingTemplateUid is required 2) HTML or Text Content must be specified.");
        }
    }
}
