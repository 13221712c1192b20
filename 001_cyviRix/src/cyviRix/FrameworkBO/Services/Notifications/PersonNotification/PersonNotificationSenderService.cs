/*
 * Sends a notification to a person through every registered person sender that says it is needed,
 * and collects one NotificationStatus. SendNotification configures logging, validates the request,
 * runs the senders, and then rolls the collected statuses up. Senders and their results are
 * enumerated lazily in one pass, so when AbortOnError is set and a send fails, the remaining
 * senders are never asked or run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Services.Notifications.PersonNotification.Interfaces;
using cyviRix.Framework.Types;
using cyviRix.FrameworkBO.Util.Notifications.NotificationLogging;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;

namespace cyviRix.FrameworkBO.Services.Notifications.PersonNotification
{
    public class PersonNotificationSenderService : INotificationSender
    {
        private readonly IEnumerable<IPersonNotificationSender> personNotificationSenders;
        private readonly INotificationLoggerSetup notificationLoggerSetup;

        public PersonNotificationSenderService(IEnumerable<IPersonNotificationSender> personNotificationSenders, INotificationLoggerSetup notificationLoggerSetup)
        {
            this.personNotificationSenders = personNotificationSenders;
            this.notificationLoggerSetup = notificationLoggerSetup;
        }

        /// <summary>
        /// Identifies Person as the recipient kind this sender handles.
        /// </summary>
        public PrmEntityBaseIdentifierType RecipientBaseType
        {
            get { return PrmEntityBaseIdentifierType.Person; }
        }

        public NotificationStatus SendNotification(NotificationRequest request)
        {
            // Logging is configured before any NotificationLogger call, including the one that
            // follows validation.
            notificationLoggerSetup.Setup();
            var status = new NotificationStatus();

            // Throws before any sender runs, so an invalid request returns no status.
            ValidateRequest(request);

            NotificationLogger.Current.Info("PersonNotificationSenderService: SendNotification " + request.Details.NotificationRecipientIdentifier + " - begin");

            SendAllNotifications(request, status);

            // Rollup runs after sending ends, including after an early abort, so it sees only the
            // statuses collected up to that point.
            status.RollupStatuses();

            NotificationLogger.Current.Info("PersonNotificationSenderService: SendNotification - done");
            
            return status;
        }

        private void SendAllNotifications(NotificationRequest request, NotificationStatus status)
        {
            // Where and SelectMany are deferred, so each sender is filtered and sent one at a time
            // as the loop advances. Example: with sender A yielding [ok, fail] and sender B also
            // needed, AbortOnError stops the loop after fail, and B's IsSendNeeded and SendMessage
            // are never called.
            foreach (SendStatus sendStatus in
                personNotificationSenders
                    .Where((sender) => sender.IsSendNeeded(request))
                    .SelectMany((sender) => sender.SendMessage(request), (sender, sendStatuses) => sendStatuses))
            {
                // Only successful statuses are marked queued; failures keep their failed state.
                if (sendStatus.IsSuccess)
                {
                    sendStatus.SetQueued();
                }

                // The failing status is added before the abort check, so the returned status
                // always includes the failure that stopped the run.
                status.SendStatues.Add(sendStatus);

                if (!sendStatus.IsSuccess && request.Permissions.AbortOnError)
                {
                    return;
                }
            }
        }

        private void ValidateRequest(NotificationRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request", @"PersonNotificationSenderService - NotificationRequest is required.");
            }

            // The recipient identifier must resolve to a non-empty person uid.
            if (request.Details.NotificationRecipientIdentifier.PrmEntityBaseIdentifier.GetPersonUid() == Guid.Empty)
            {
                throw new ArgumentException(@"PersonNotificationSenderService - PersonUid is required.");
            }

            // The send group must pass NotificationSendGroupExtensions.IsValid.
            if (!NotificationSendGroupExtensions.IsValid(request.Details.SendGroup))
            {
                throw new ArgumentException(@"PersonNotificationSenderService - SendGroup is required.");
            }

            // Either HTML or text content is enough; the request is rejected only when neither is
            // available.
            if (NotificationRequest.IsHtmlContentAvailable(request) || NotificationRequest.IsTextContentAvailable(request))
            {
                return;
            }

            throw new ArgumentException(@"PersonNotificationSenderService - Either 1) HTML or Text FormattingTemplateUid is required 2) HTML or Text Content must be specified.");
        }
    }
}
