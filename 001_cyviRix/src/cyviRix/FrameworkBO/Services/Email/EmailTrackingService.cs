/*
 * Looks up a stored email tracking row and rebuilds the callback it was sent with: the stored
 * argument text is parsed back with Json.NET and paired with the stored callback name.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using Newtonsoft.Json;
using System;

namespace cyviRix.FrameworkBO.Services.Email
{
    public class EmailTrackingService : IEmailTrackingService
    {
        private readonly IEmailTrackingRepository _emailTrackingRepository;

        public EmailTrackingService(IEmailTrackingRepository emailTrackingRepository)
        {
            _emailTrackingRepository = emailTrackingRepository;
        }

        /// <summary>
        /// Returns null when no tracking row exists or its arguments cannot be parsed, so callers
        /// must handle null.
        /// </summary>
        public EmailTrackingCallbackDefinition GetListenerNotification(Guid emailTrackingUid)
        {
            var emailTracking = _emailTrackingRepository.ReadEmailTracking(emailTrackingUid);
            if (emailTracking == null)
            {
                return null;
            }

            var notificationEventCallbackArgs = CreateCallbackArgs(emailTracking.ListenerArgs);
            if (notificationEventCallbackArgs == null)
            {
                return null;
            }

            return new EmailTrackingCallbackDefinition()
            {
                CallbackArgs = notificationEventCallbackArgs,
                CallbackAqn = emailTracking.ListenerAqn
            };
        }

        private NotificationEventCallbackArgs CreateCallbackArgs(string listenerArgs)
        {
            NotificationEventCallbackArgs notificationEventCallbackArgs = null;

            try
            {
                // Any exception from parsing, such as malformed JSON, is swallowed and leaves the
                // result null.
                notificationEventCallbackArgs = JsonConvert.DeserializeObject<NotificationEventCallbackArgs>(listenerArgs);
            }
            catch
            {
            }

            return notificationEventCallbackArgs;
        }

    }

    /// <summary>
    /// Pairs the parsed arguments with the callback name stored as ListenerAqn.
    /// </summary>
    public class EmailTrackingCallbackDefinition
    {
        public NotificationEventCallbackArgs CallbackArgs { get; set; }
        public string CallbackAqn { get; set; }
    }
}
