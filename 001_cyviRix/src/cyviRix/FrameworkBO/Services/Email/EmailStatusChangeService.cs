/*
 * Records an email delivery status change and then notifies listeners about it. ProcessDetail
 * writes one status row through the repository it is given. It then wraps the single affected
 * address in a NotificationRecipients and passes the same status, send group, time and reason to
 * two places: a per-request callback when the request carries one, and the global dispatcher when
 * one was injected. Process only supplies the injected repository to ProcessDetail; the SendGrid
 * response service calls ProcessDetail directly with its own repository.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.SendGrid;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces;

namespace cyviRix.FrameworkBO.Services.Email
{
    public class EmailStatusChangeService : IEmailStatusChangeService
    {
        private readonly IEmailStatusRepository _emailStatusRepository;

        /// <summary>
        /// Dispatches per-request callbacks; it is used only when the request has a
        /// CallbackDefinition.
        /// </summary>
        private readonly INotificationEventDispatch _notificationEventDispatch;

        /// <summary>
        /// May be null; when it is, ProcessDetail skips the global notification step.
        /// </summary>
        private readonly INotificationGlobalEventDispatch _notificationGlobalEventDispatch;

        public EmailStatusChangeService(IEmailStatusRepository emailStatusRepository,
            INotificationEventDispatch notificationEventDispatch,
            INotificationGlobalEventDispatch notificationGlobalEventDispatch)
        {
            _notificationGlobalEventDispatch = notificationGlobalEventDispatch;
            _notificationEventDispatch = notificationEventDispatch;
            _emailStatusRepository = emailStatusRepository;
        }

        public void Process(Models.EmailStatusChangeRequest emailStatusChangeRequest, Guid modifiedByUid)
        {
            ProcessDetail(_emailStatusRepository, emailStatusChangeRequest, modifiedByUid);
        }

        /// <summary>
        /// The status row goes to the repository argument, but notifications always use the
        /// injected dispatchers, so passing a different repository changes only where the row is
        /// stored.
        /// </summary>
        public void ProcessDetail(IEmailStatusRepository emailStatusRepository,
            Models.EmailStatusChangeRequest emailStatusChangeRequest,
            Guid modifiedByUid)
        {
            // The row is written before any dispatch, so listeners run after the status is stored.
            // Status is stored as its enum name. The send group is stored as its numeric value in
            // text: a group whose underlying value is 3 becomes "3", and None becomes null.
            // ProviderProcessedTime is passed through unchanged, even when null.
            emailStatusRepository.CreateEmailStatus(Guid.NewGuid(),
                emailStatusChangeRequest.EmailTrackingUid,
                emailStatusChangeRequest.EmailAddress,
                emailStatusChangeRequest.Status.ToString(),
                (emailStatusChangeRequest.NotificationSendGroup != NotificationSendGroup.None
                    ? Convert.ToInt32(emailStatusChangeRequest.NotificationSendGroup).ToString()
                    : null),
                emailStatusChangeRequest.Note,
                modifiedByUid,
                emailStatusChangeRequest.ProviderProcessedTime);

            // The recipient list always holds exactly this one address, with no display name.
            var emailAddress = new Models.EmailAddress(emailStatusChangeRequest.EmailAddress, null);
            var emailList = new List<Models.EmailAddress>
            {
                emailAddress
            };

            var notificationRecipients = new NotificationRecipients
            {
                EmailAddresses = emailList
            };

            // The request's callback definition is copied into the notification event type;
            // without one, no per-request callback is dispatched.
            if (emailStatusChangeRequest.CallbackDefinition != null)
            {
                var eventCallbackDefinition = new NotificationEventCallbackDefinition
                {
                    CallbackArgs = emailStatusChangeRequest.CallbackDefinition.CallbackArgs,
                    CallbackAqn = emailStatusChangeRequest.CallbackDefinition.CallbackAqn
                };

                InvokeStatusBasedCallback(eventCallbackDefinition,
                    notificationRecipients,
                    emailStatusChangeRequest.Status,
                    emailStatusChangeRequest.NotificationSendGroup,
                    emailStatusChangeRequest.ProviderProcessedTime,
                    emailStatusChangeRequest.Reason);
            }

            if (_notificationGlobalEventDispatch != null)
            {
                InvokeGlobalStatusBasedCallback(notificationRecipients,
                    emailStatusChangeRequest.Status,
                    emailStatusChangeRequest.NotificationSendGroup,
                    emailStatusChangeRequest.ProviderProcessedTime,
                    emailStatusChangeRequest.Reason);
            }
        }

        private void InvokeStatusBasedCallback(NotificationEventCallbackDefinition eventCallbackDefintion,
            NotificationRecipients notificationRecipients,
            Models.EmailStatusEnum emailStatus,
            NotificationSendGroup notificationSendGroup,
            DateTime? processedTime,
            string reason)
        {
            // A missing provider time falls back to the local current time, so listeners always
            // receive a time even when the stored row has none.
            var callbackDateTime = processedTime ?? DateTime.Now;

            var eventDispatchArgs = new NotificationEventDispatchArgs
            {
                EmailStatus = emailStatus,
                NotificationRecipients = notificationRecipients,
                NotificationSendGroup = notificationSendGroup,
                ProcessedTime = callbackDateTime,
                Reason = reason
            };

            _notificationEventDispatch.Dispatch(eventCallbackDefintion, eventDispatchArgs);
        }

        private void InvokeGlobalStatusBasedCallback(NotificationRecipients notificationRecipients,
            Models.EmailStatusEnum emailStatus,
            NotificationSendGroup notificationSendGroup,
            DateTime? processedTime,
            string reason)
        {
            // Uses the same time fallback and the same arguments as the per-request callback; only
            // the dispatcher differs.
            var callbackDateTime = processedTime ?? DateTime.Now;

            var eventDispatchArgs = new NotificationEventDispatchArgs
            {
                EmailStatus = emailStatus,
                NotificationRecipients = notificationRecipients,
                NotificationSendGroup = notificationSendGroup,
                ProcessedTime = callbackDateTime,
                Reason = reason
            };

            _notificationGlobalEventDispatch.Dispatch(eventDispatchArgs);
        }
    }
}
