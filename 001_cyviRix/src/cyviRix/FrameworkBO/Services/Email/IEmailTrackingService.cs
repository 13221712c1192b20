using System;

namespace cyviRix.FrameworkBO.Services.Email
{
    /// <summary>
    /// Gives the callback definition a webhook response is routed to for a tracked email.
    /// </summary>
    public interface IEmailTrackingService
    {
        /// <summary>
        /// Contributed to a change for user to choose listener object to verify if email has been
        /// successfully sent.
        ///
        /// Method is a support to interface to let user to get a notification root, which is fed into
        /// current webhook response flow, thus having a chance to intercept response message and check for
        /// successful request... thus sending a notification.
        /// </summary>
        EmailTrackingCallbackDefinition GetListenerNotification(Guid emailTrackingUid);
    }
}
