/*
 * Sends a notification addressed to a corporation through each registered channel sender and
 * collects their results. SendNotification sets up logging and validates the request. It then runs
 * each sender whose IsSendNeeded is true and adds every returned SendStatus to one
 * NotificationStatus before RollupStatuses combines them. The query is lazy, so senders run one at
 * a time as statuses are read. When AbortOnError is set, the first failed status stops any later
 * sender from running.
 */
using FrameworkBO.Server.Notifications.CorporationNotification.Interfaces;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Types;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBO.Server.Notifications.CorporationNotification
{
    public class CorporationNotificationSenderService :
        INotificationSender
    {
        private readonly IEnumerable<ICorporationNotificationSender> corporationNotificationSenders;
        private readonly INotificationLoggerSetup notificationLoggerSetup;

        public CorporationNotificationSenderService(
            IEnumerable<ICorporationNotificationSender> corporationNotificationSenders,
            INotificationLoggerSetup notificationLoggerSetup)
        {
            this.notificationLoggerSetup = notificationLoggerSetup;
            this.corporationNotificationSenders = corporationNotificationSenders;
        }

        /// <summary>
        /// Marks this sender as the one for corporation recipients.
        /// </summary>
        public PrmEntityBaseIdentifierType RecipientBaseType => PrmEntityBaseIdentifierType.Corporation;

        public NotificationStatus SendNotification(NotificationRequest request)
        {
            // Runs first, so the logging below has a configured logger.
            notificationLoggerSetup.Setup();

            var status = new NotificationStatus();
            // Invalid input throws here, before any sender runs, so no partial status is returned.
            ValidateRequest(request);

            NotificationLogger.Current.Info(
                "CorporationNotificationSenderService: SendNotification " + request.Details.NotificationRecipientIdentifier.ToString() + " - begin");

            SendAllNotifications(request, status);

            status.RollupStatuses();

            NotificationLogger.Current.Info("CorporationNotificationSenderService: SendNotification - done");

            return status;
        }

        private void SendAllNotifications(NotificationRequest request, NotificationStatus status)
        {
            // Deferred query: each sender's IsSendNeeded and SendMessage run only when the loop
            // reaches it. For the email sender in this document, IsSendNeeded runs here and again
            // inside SendMessage, so its address lookup happens twice per request.
            IEnumerable<SendStatus> result = corporationNotificationSenders
                .Where(sender => sender.IsSendNeeded(request))
                .Select(sender => sender.SendMessage(request))
                .SelectMany(sendStatuses => sendStatuses);

            foreach (SendStatus sendStatus in result)
            {
                if (sendStatus.IsSuccess)
                {
                    // Every successful status is marked queued here, including ones the sender has
                    // already marked.
                    sendStatus.SetQueued();
                }

                status.SendStatues.Add(sendStatus);

                // The failed status is added before stopping, so it is recorded. Example: senders
                // A ok, B failing, C: with AbortOnError the statuses of A and B are kept and C is
                // never called.
                if (sendStatus.IsSuccess == false && request.Permissions.AbortOnError)
                {
                    return;
                }
            }
        }

        private void ValidateRequest(NotificationRequest request)
        {
            if (request is null)
            {
                throw new ArgumentNullException(
                    nameof(request),
                    "CorporationNotificationSenderService - NotificationRequest is required.");
            }

            // A request without a corporation id is rejected before any lookup by corporation.
            if (request.Details.NotificationRecipientIdentifier.PrmEntityBaseIdentifier.GetCorporationUid() == Guid.Empty)
            {
                throw new ArgumentException("CorporationNotificationSenderService - CorporationUid is required.");
            }

            if (!request.Details.SendGroup.IsValid())
            {
                throw new ArgumentException("CorporationNotificationSenderService - SendGroup is required.");
            }

            // Text-only content passes this check. The email sender still skips such requests,
            // because it needs HTML.
            if (NotificationRequest.IsHtmlContentAvailable(request) || NotificationRequest.IsTextContentAvailable(request))
            {
                return;
            }

            throw new ArgumentException(
                @"CorporationNotificationSenderService - Either 1) HTML or Text FormattingTemplateUid is required 2) HTML or Text Content must be specified.");
        }
    }
}
