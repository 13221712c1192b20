/*
 * Supplies an empty default for every callback of the global notification event handler interface,
 * so a derived handler overrides only the events it reacts to and inherits no-op bodies for the
 * rest. Sent and SendFailure take free-text details plus a summary that defaults to a fixed label.
 * The other callbacks take the recipients and a processed time, and Dropped and Bounced also carry
 * a reason. Nothing is stored, so the base keeps no state and its calls can arrive in any order.
 */
using System;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using FrameworkBO.Server.Notifications.NotificationEvents.Interfaces;

namespace FrameworkBO.Server.Notifications.NotificationEvents.GlobalEvents
{
    // ####################################################
    public abstract class NotificationGlobalEventCallbackHandlerBase : INotificationGlobalEventCallbackHandler
    {
        /// <summary>
        /// Defaults to Undetermined; a derived handler reports a specific send group only by
        /// overriding this property.
        /// </summary>
        public virtual NotificationSendGroup SendGroup => NotificationSendGroup.Undetermined;

        // #############################################################
        public virtual void Sent
                (NotificationRecipients recipients, string details, string summary = "Notification sent")
        {
        }

        // #####################################################################
        public virtual void SendFailure
                (NotificationRecipients recipients, string details, string summary = "Notification Send Failure")
        {
        }

        // ##################################################################
        public virtual void Processed(NotificationRecipients recipients, DateTime processedTime)
        { }

        // ####################################################################
        public virtual void Delivered(NotificationRecipients recipients, DateTime processedTime)
        { }

        // ###############################################################################################
        public virtual void Dropped(NotificationRecipients recipients, DateTime processedTime, string reason)
        { }

        // ###############################################################################################
        public virtual void Bounced(NotificationRecipients recipients, DateTime processedTime, string reason)
        { }

        // ############################################################
        public virtual void Unsubscribed(NotificationRecipients recipients, DateTime processedTime)
        { }

        // ###########################################################
        public virtual void GroupResubscribe(NotificationRecipients recipients, DateTime processedTime)
        { }

        // ##########################################################
        public virtual void GroupUnsubscribe(NotificationRecipients recipients, DateTime processedTime)
        { }

        // ######################################################
        public virtual void SpamReport(NotificationRecipients recipients, DateTime processedTime)
        { }
    }
}
