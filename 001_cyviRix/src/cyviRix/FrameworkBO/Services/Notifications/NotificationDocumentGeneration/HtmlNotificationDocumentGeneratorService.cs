/*
 * Supplies the HTML body for a notification, and its InstanceType id lets the factory select it
 * for the Html format. HTML already on the request is returned as is; otherwise HTML is generated
 * from the request's document generation details.
 */
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Services.DocumentGeneration.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Models;
using cyviRix.FrameworkBO.Util.Notifications.NotificationLogging;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;

namespace cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration
{
    [InstanceType(
        ClassName = "HtmlNotificationDocumentGeneratorService",
        InstanceId = nameof(NotificationDocumentationType.Html))]
    public class HtmlNotificationDocumentGeneratorService
        : INotificationDocumentGeneratorService
    {
        private readonly IDocumentGenerationService documentGenerationService;

        public HtmlNotificationDocumentGeneratorService(IDocumentGenerationService documentGenerationService)
        {
            this.documentGenerationService = documentGenerationService;
        }

        public string Generate(NotificationRequest notificationRequest)
        {
            // A null or empty HtmlContent falls through to generation. If that generation also
            // returns empty, the email sender treats it as a template error.
            if (!string.IsNullOrEmpty(notificationRequest.Content.HtmlContent))
            {
                NotificationLogger.Current.Info("HtmlNotificationDocumentGenerator: using already created HTML document.");
                return notificationRequest.Content.HtmlContent;
            }

            return documentGenerationService.GenerateAsHtmlContent(notificationRequest.Details.DocumentGenerationDetails);
        }
    }
}
