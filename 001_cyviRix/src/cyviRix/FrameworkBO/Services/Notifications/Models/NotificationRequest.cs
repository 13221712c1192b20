using System;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    /// <summary>
    /// A notification to send: to whom and why (Details), what (Content) and by which channels (Permissions).
    /// </summary>
    [Serializable]
    public class NotificationRequest
    {
        public NotificationRequest()
        {
            Details = new NotificationDetails();
            Content = new NotificationContent();
            Permissions = new NotificationPermissions();
        }

        public NotificationDetails Details { get; set; }

        public NotificationContent Content { get; set; }

        public NotificationPermissions Permissions { get; set; }

        /// <summary>
        /// HTML can be sent when the request carries HTML content or an RTF formatting template to generate it from.
        /// </summary>
        public static bool IsHtmlContentAvailable(NotificationRequest request)
        {
            if (request == null)
            {
                return false;
            }

            if (request.Content != null && !string.IsNullOrEmpty(request.Content.HtmlContent))
            {
                return true;
            }

            var details = request.Details?.DocumentGenerationDetails;
            return details?.RtfFormattingTemplateId != null && details.RtfFormattingTemplateId.FormattingTemplateUid != Guid.Empty;
        }

        /// <summary>
        /// Text can be sent when the request carries text content or a text formatting template to generate it from.
        /// </summary>
        public static bool IsTextContentAvailable(NotificationRequest request)
        {
            if (request == null)
            {
                return false;
            }

            if (request.Content != null && !string.IsNullOrEmpty(request.Content.TextContent))
            {
                return true;
            }

            var details = request.Details?.DocumentGenerationDetails;
            return details?.TextFormattingTemplateId != null && details.TextFormattingTemplateId.FormattingTemplateUid != Guid.Empty;
        }
    }
}
