using Ardalis.GuardClauses;
using FrameworkBO.Server.InteliChart.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Messages;
using cyviRix.FrameworkBO.Messages;
using static cyviRix.FrameworkBO.Messages.TaskMessageCreator;
using cyviRix.Prm.BusinessObject;
using System.Linq;

namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    /// <summary>
    /// Sends a task message to the configured users and groups when a patient portal job reports an
    /// error.
    /// </summary>
    public class PremiumPatientPortalJobErrorNotification : IPremiumPatientPortalJobErrorNotification
    {
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly ITaskMessageCreator _taskMessageCreator;

        /// <summary>
        ///     Handles the error notification for premium patient portal (updatable).
        /// </summary>
        public PremiumPatientPortalJobErrorNotification(IAppServerDbContext dbContextProvider,
            ITaskMessageCreator taskMessageCreator)
        {
            _dbContextProvider = dbContextProvider;
            _taskMessageCreator = taskMessageCreator;
        }

        /// <summary>
        /// Error notification to task message.
        /// </summary>
        /// <param name="description">Description</param>
        /// <param name="errorText">Error text input.</param>
        /// <param name="jobNotification">Job notification data from DB.</param>
        public void ErrorNotification(string description, string errorText, InteliChartJobNotification jobNotification)
        {
            // If is not active, not set to notify on failure or has no error text, return.
            if (!jobNotification.IsEnabled || !jobNotification.NotifyOnFailure || string.IsNullOrWhiteSpace(errorText))
                return;

            // Get the recipients for the error notification use TaskMessageNotificationRecipients.
            var recipients = GetRecipients(jobNotification);

            // This error is non essential, so it is not getting logged if there are no recipients. If there is a
            // message created, recipients must get an email to handle the task.
            if (!recipients.Users.Any() && !recipients.Groups.Any())
                return;

            // Add the mesage to the TaskMessageCreator
            var taskMessageCreatorDto = new TaskMessageCreatorDto
            {
                Description = GetDescription(description),
                MessageDetails = errorText,
                MessageSubTypeUid = SystemGuid.PremiumPatientPortalWarningMessageSubType,
                Urgency = SystemGuid.MessageUrgency_Routine,
                NotificationRecipients = recipients
            };

            // The task message is created and saved in its own default context. It does not depend
            // on any transaction the caller may have open.
            using (var ctx = _dbContextProvider.GetDefaultObjectContext("ErrorNotification"))
            {
                _taskMessageCreator.CreateTaskMessage(ctx, taskMessageCreatorDto);
                ctx.SaveChanges();
            }
        }

        /// <summary>
        ///     Get the notification message using the job notification data.
        /// </summary>
        /// <param name="description">Description to use, if any.</param>
        /// <returns></returns>
        private string GetDescription(string description)
        {
            if (string.IsNullOrWhiteSpace(description))
                return "Premium Patient Portal Job Error Notification";

            return description;
        }

        /// <summary>
        /// Get the recipient Groups and Users with collection validation.
        /// </summary>
        /// <param name="jobNotification">Notification data from DB.</param>
        /// <returns></returns>
        private TaskMessageNotificationRecipients GetRecipients(InteliChartJobNotification jobNotification)
        {
            // The recipient lists are set only when they are non-empty. Otherwise they keep
            // whatever the new TaskMessageNotificationRecipients starts with, which the caller's
            // Any() checks must accept.
            var recipients = new TaskMessageNotificationRecipients();

            if (jobNotification.Users != null && jobNotification.Users.Any())
            {
                recipients.Users = jobNotification.Users;
            }

            if (jobNotification.Groups != null && jobNotification.Groups.Any())
            {
                recipients.Groups = jobNotification.Groups;
            }

            return recipients;
        }
    }
}
