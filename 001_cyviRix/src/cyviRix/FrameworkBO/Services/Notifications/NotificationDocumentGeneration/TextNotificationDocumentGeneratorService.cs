/*
 * Supplies the plain-text body for a notification, and its InstanceType id lets the factory select
 * it for the Text format. Text already on the request wins; otherwise it is generated from the
 * document generation details.
 */
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Services.DocumentGeneration.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration
{
    [InstanceType(
        ClassName = "TextNotificationDocumentGeneratorService",
        InstanceId = nameof(NotificationDocumentationType.Text))]
    public class TextNotificationDocumentGeneratorService
        : INotificationDocumentGeneratorService
    {
        private readonly IDocumentGenerationService documentGenerationService;

        public TextNotificationDocumentGeneratorService(IDocumentGenerationService documentGenerationService)
        {
            this.documentGenerationService = documentGenerationService;
        }

        public string Generate(NotificationRequest notificationRequest)
        {
            // A null or empty TextContent falls through to generation. Whatever generation
            // returns, even empty, goes straight to the SMS sender.
            if (!string.IsNullOrEmpty(notificationRequest.Content.TextContent))
            {
                return notificationRequest.Content.TextContent;
            }

            return documentGenerationService.GenerateAsTextContent(
                notificationRequest.Details.DocumentGenerationDetails);
        }
    }
}
