/*
 * Declares reads of the email and SMS notification permission settings, each returned as its own
 * dto.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Interfaces
{
    public interface INotificationPermisionStatusLookupService
    {
        EmailNotificationPermissionsDto GetEmailNotificationPermissions();
        SmsNotificationPermissionsDto GetSmsNotificationPermissions();
    }
}
