using System;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    /// <summary>
    /// Content given with the request; where it is empty the formatting templates generate it.
    /// </summary>
    [Serializable]
    public class NotificationContent
    {
        public string Subject { get; set; }

        public string HtmlContent { get; set; }

        public string TextContent { get; set; }
    }
}
