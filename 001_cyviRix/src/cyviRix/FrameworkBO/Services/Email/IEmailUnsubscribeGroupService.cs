using System.Collections.Generic;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Email
{
    /// <summary>
    /// Manages unsubscribe groups and lists them by send group.
    /// </summary>
    public interface IEmailUnsubscribeGroupService
    {
        /// <summary>
        /// In case we stop using the webhook but still want to receive email events there is a method
        /// provided at Patch endpoint https://api.sendgrid.com/v3/user/webhooks/event/settings that will
        /// work if we update the provider in any way.
        ///
        /// This method will activate the email provider event bundle by settings AppSettings.SendGridUnsubscribeGroupManagementEnabled
        /// to true. 
        /// </summary>
        /// <returns></returns>
        bool ActivateEmailProviderUnsubscribeGroups();
        /// <summary>
        /// Keyed by send group, so each NotificationSendGroup maps to at most one group DTO.
        /// </summary>
        Dictionary<NotificationSendGroup, EmailUnsubscribeGroupDto> ReadList();
    }
}
