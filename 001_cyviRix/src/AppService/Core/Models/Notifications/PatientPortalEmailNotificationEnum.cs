/*
 * Names the patient portal email kinds; their values run from 0 for ChangePassword to 8 for
 * WelcomeEmail, in declaration order.
 */
namespace AppService.Core.Models.Notifications
{
    public enum PatientPortalEmailNotificationEnum
    {
        ChangePassword,
        NewMessageFromPRM,
        NewPortalWelcomeEmail,
        PatientPortalMessageNotification,
        PortalAccountChangedEmail,
        PortalMessageNotificationEmail,
        PortalPasswordResetEmail,
        ResetPassword,
        WelcomeEmail
    }
}
