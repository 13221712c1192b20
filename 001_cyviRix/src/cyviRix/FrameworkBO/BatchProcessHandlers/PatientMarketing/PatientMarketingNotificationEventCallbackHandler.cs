using cyviRix.FrameworkBO.Services.Notifications;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing
{
    /// <summary>
    /// Callback handler for the events of a patient marketing message; the callback arguments carry the batch detail of the patient the message went to.
    /// The base handlers log each event.
    /// </summary>
    public class PatientMarketingNotificationEventCallbackHandler : NotificationEventCallbackHandlerBase
    {
        public static string GetAqnString() { return "cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing.PatientMarketingNotificationEventCallbackHandler, FrameworkBO"; }

        public override string GetAqn() { return GetAqnString(); }
    }
}
