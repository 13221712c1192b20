using System;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    public static class NotificationSendGroupExtensions
    {
        /// <summary>
        /// A send group is valid when it is a defined group other than Undefined.
        /// </summary>
        public static bool IsValid(this NotificationSendGroup sendGroup)
        {
            return sendGroup != NotificationSendGroup.Undefined && Enum.IsDefined(typeof(NotificationSendGroup), sendGroup);
        }
    }
}
