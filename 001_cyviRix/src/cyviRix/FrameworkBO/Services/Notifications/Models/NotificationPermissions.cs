using System;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    /// <summary>
    /// Which channels the request may use, and whether a failed send stops the others.
    /// </summary>
    [Serializable]
    public class NotificationPermissions
    {
        public bool SendEmailIfConfigured { get; set; }

        public bool SendSmsIfConfigiured { get; set; }

        public bool AbortOnError { get; set; }
    }
}
