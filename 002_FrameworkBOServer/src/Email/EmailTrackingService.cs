/*
 * Rebuilds the callback definition stored with an email tracking record. It reads the record by
 * key, deserializes the stored listener arguments from JSON and pairs them with the stored
 * ListenerAqn. Null is returned when the record is missing or the arguments do not produce an
 * object.
 */
using Newtonsoft.Json;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Services.Email;

namespace FrameworkBO.Server.Email
{
    public class EmailTrackingService : IEmailTrackingService
    {
        private readonly IEmailTrackingRepository _emailTrackingRepository;

        public EmailTrackingService(IEmailTrackingRepository emailTrackingRepository)
        {
            _emailTrackingRepository = emailTrackingRepository;
        }

        public EmailTrackingCallbackDefinition GetListenerNotification(System.Guid emailTrackingUid)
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

            return new EmailTrackingCallbackDefinition
            {
                CallbackArgs = notificationEventCallbackArgs,
                CallbackAqn = emailTracking.ListenerAqn
            };
        }

        /// <summary>
        /// Any exception from deserialization is swallowed. A null string, malformed JSON or the
        /// JSON literal null all give null, so the caller sees one outcome for each of them.
        /// </summary>
        private NotificationEventCallbackArgs CreateCallbackArgs(string listenerArgs)
        {
            NotificationEventCallbackArgs callbackArgs = null;
            try
            {
                callbackArgs = JsonConvert.DeserializeObject<NotificationEventCallbackArgs>(listenerArgs);
            }
            catch
            {
            }

            return callbackArgs;
        }
    }
}
