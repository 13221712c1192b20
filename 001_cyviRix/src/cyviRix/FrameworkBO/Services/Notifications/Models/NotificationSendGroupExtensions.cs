using System;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    public static class NotificationSendGroupExtensions
    {
        /// <summary>
        /// A send group is valid when it is a defined group that names an actual group (not Undefined, Unknown, None or Undetermined).
        /// </summary>
        public static bool IsValid(this NotificationSendGroup sendGroup)
        {
            return Enum.IsDefined(typeof(NotificationSendGroup), sendGroup)
                && sendGroup != NotificationSendGroup.Undefined
                && sendGroup != NotificationSendGroup.Unknown
                && sendGroup != NotificationSendGroup.None
                && sendGroup != NotificationSendGroup.Undetermined;
        }
    }
}
