using cyviRix.FrameworkBO.Services.Notifications.DependencyStatus.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Framework.CustomAttributes;
using EmailDependencyStatusesDto = cyviRix.FrameworkBO.Services.Notifications.Models.EmailDependencyStatusesDto;

namespace cyviRix.FrameworkBO.Interfaces.ClientEndpoints
{
    /// <summary>
    /// Exposed over WCF; the send methods return a NotificationStatus rather than throwing, so
    /// callers must check it.
    /// </summary>
    [WcfDependencyInjection]
    public interface INotificationClientEndpoint
    {
        /// <summary>
        /// Get information about whether or not the Email tracking service is activated and connected (if required).
        /// </summary>
        EmailDependencyStatusesDto GetEmailDependencyStatus();

        /// <summary>
        /// Get information about whether or not the SMS tracking service is activated and connected (if required).
        /// </summary>
        SmsDependencyStatusesDto GetSmsDependencyStatus();

        /// <summary>
        /// Get information about the system's practice notification permission settings.
        /// </summary>
        EmailNotificationPermissionsDto GetEmailNotificationPermissions();

        /// <summary>
        /// Get information about the system's practice notification permission settings.
        /// </summary>
        SmsNotificationPermissionsDto GetSmsNotificationPermissions();

        /// <summary>
        /// Sends a notification to a patient and returns its resulting status.
        /// </summary>
        NotificationStatus SendPatientNotification(SendPatientNotificationRequest request);

        /// <summary>
        /// Sends a notification to a responsible party rather than the patient, and returns its
        /// resulting status.
        /// </summary>
        NotificationStatus SendResponsiblePartyNotification(SendResponsiblePartyNotificationRequest request);

        /// <summary>
        /// To allow for the app setting flexibility, need to check if the email sending is actually turned on and ready.
        /// </summary>
        bool IsEmailSendingEnabled();

        /// <summary>
        /// Generic notification handler using the send group for routing.
        /// </summary>
        NotificationStatus SendNotificationRequest(NotificationRequest request);
    }
}
