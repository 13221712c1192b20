/*
 * Records an email status change and then passes it on to listeners. ProcessDetail first writes a
 * status row with a fresh key through the repository it is given. It then wraps the request's
 * single address in a recipient set and sends it, with status, send group, processed time and
 * reason, to the per-request dispatcher when the request carries a callback definition. It also
 * sends it to the global dispatcher when one was injected. The two private helpers build the same
 * dispatch arguments and differ only in which dispatcher receives them.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Email
{
    public class EmailStatusChangeService : IEmailStatusChangeService
    {
        /// <summary>
        /// May be null; ProcessDetail checks it before the global dispatch and skips that step when
        /// it is absent.
        /// </summary>
        private readonly INotificationGlobalEventDispatch _notificationGlobalEventDispatch;
        private readonly INotificationEventDispatch _notificationEventDispatch;
        private readonly IEmailStatusRepository _emailStatusRepository;

        public EmailStatusChangeService(IEmailStatusRepository emailStatusRepository,
            INotificationEventDispatch notificationEventDispatch,
            INotificationGlobalEventDispatch notificationGlobalEventDispatch)
        {
            _notificationGlobalEventDispatch = notificationGlobalEventDispatch;
            _notificationEventDispatch = notificationEventDispatch;
            _emailStatusRepository = emailStatusRepository;
        }

        /// <summary>
        /// Delegates to ProcessDetail with the repository injected at construction.
        /// </summary>
        public void Process(EmailStatusChangeRequest emailStatusChangeRequest, Guid modifiedByUid)
        {
            ProcessDetail(_emailStatusRepository, emailStatusChangeRequest, modifiedByUid);
        }

        /// <summary>
        /// The repository is a parameter so a caller can write the status row through another
        /// repository instance, while both dispatchers still come from this instance's fields.
        /// </summary>
        public void ProcessDetail(IEmailStatusRepository emailStatusRepository,
            EmailStatusChangeRequest emailStatusChangeRequest, Guid modifiedByUid)
        {
            // A new key is generated on every call, so repeated notifications for the same
            // tracking key each get a distinct status key.
            var emailStatusUid = Guid.NewGuid();
            // Status is stored as its enum member name. The send group is stored as its underlying
            // integer in text, e.g. a member with value 3 becomes "3", or as null when it is
            // Unknown.
            emailStatusRepository.CreateEmailStatus(emailStatusUid, emailStatusChangeRequest.EmailTrackingUid,
                emailStatusChangeRequest.EmailAddress, emailStatusChangeRequest.Status.ToString(),
                emailStatusChangeRequest.NotificationSendGroup == NotificationSendGroup.Unknown
                    ? null
                    : Convert.ToInt32(emailStatusChangeRequest.NotificationSendGroup).ToString(),
                emailStatusChangeRequest.Note,
                modifiedByUid, emailStatusChangeRequest.ProviderProcessedTime);

            // Notifications

            // **只传收到状态的单个邮箱**
            var notificationEmailAddress = new EmailAddress(emailStatusChangeRequest.EmailAddress);
            var notificationEmailAddressList = new List<EmailAddress> { notificationEmailAddress };

            var notificationRecipients = new NotificationRecipients { EmailAddresses = notificationEmailAddressList };
            // Without a callback definition no per-request dispatch happens. Otherwise its
            // CallbackArgs and CallbackAqn are copied into the notification model type the
            // dispatcher takes.
            if (emailStatusChangeRequest.CallbackDefinition != null)
            {
                var eventCallbackDefinition = new NotificationEventCallbackDefinition
                {
                    CallbackArgs = emailStatusChangeRequest.CallbackDefinition.CallbackArgs,
                    CallbackAqn = emailStatusChangeRequest.CallbackDefinition.CallbackAqn
                };
                InvokeStatusBasedCallback(eventCallbackDefinition, notificationRecipients,
                    emailStatusChangeRequest.Status, emailStatusChangeRequest.NotificationSendGroup,
                    emailStatusChangeRequest.ProviderProcessedTime, emailStatusChangeRequest.Reason);
            }
            
            // Global listeners are notified after and independently of the per-request callback,
            // whether or not a callback definition was present.
            if (_notificationGlobalEventDispatch != null)
            {
                InvokeGlobalStatusBasedCallback(notificationRecipients,
                    emailStatusChangeRequest.Status, emailStatusChangeRequest.NotificationSendGroup,
                    emailStatusChangeRequest.ProviderProcessedTime, emailStatusChangeRequest.Reason);
            }
        }

        private void InvokeStatusBasedCallback(
            NotificationEventCallbackDefinition eventCallbackDefintion,
            NotificationRecipients notificationRecipients,
            EmailStatusEnum emailStatus,
            NotificationSendGroup notificationSendGroup,
            DateTime? processedTime,
            string reason)
        {
            // A missing provider time falls back to the server's local clock at dispatch time, so
            // listeners get a time even though the status row was written with the null value.
            var processedTimeJustSetting = processedTime ?? DateTime.Now;
            var notificationEventDispatchArgs = new NotificationEventDispatchArgs
            {
                EmailStatus = emailStatus,
                NotificationRecipients = notificationRecipients,
                NotificationSendGroup = notificationSendGroup,
                ProcessedTime = processedTimeJustSetting,
                Reason = reason
            };
            _notificationEventDispatch.Dispatch(eventCallbackDefintion, notificationEventDispatchArgs);
        }


        /// <summary>
        /// Uses the same time fallback and arguments as InvokeStatusBasedCallback, but sends them
        /// to the global dispatcher, which takes no callback definition.
        /// </summary>
        private void InvokeGlobalStatusBasedCallback(
            NotificationRecipients notificationRecipients,
            EmailStatusEnum emailStatus,
            NotificationSendGroup notificationSendGroup,
            DateTime? processedTime,
            string reason
        )
        {
            var processedTimeJustSetting = processedTime ?? DateTime.Now;
            var notificationEventDispatchArgs = new NotificationEventDispatchArgs
            {
                EmailStatus = emailStatus,
                NotificationRecipients = notificationRecipients,
                NotificationSendGroup = notificationSendGroup,
                ProcessedTime = processedTimeJustSetting,
                Reason = reason
            };
            _notificationGlobalEventDispatch.Dispatch(notificationEventDispatchArgs);
        }
    }
}
