/*
 * Produces the plain text body of a notification, returning the request's ready-made text content
 * when present and otherwise rendering its document generation details to text. It mirrors the
 * HTML generator but reads a different content field, calls the text generation method, and logs
 * nothing on the prebuilt path.
 */
using FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Interfaces;
using FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Models;
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Services.DocumentGeneration.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using System;

namespace FrameworkBO.Server.Notifications.NotificationDocumentGeneration
{
    [InstanceType(ClassName = "TextNotificationDocumentGeneratorService", InstanceId = nameof(NotificationDocumentationType.Text))]
    public class TextNotificationDocumentGeneratorService : INotificationDocumentGeneratorService
    {
        private readonly IDocumentGenerationService documentGenerationService;

        public TextNotificationDocumentGeneratorService(IDocumentGenerationService documentGenerationService)
        {
            this.documentGenerationService = documentGenerationService;
        }

        public string Generate(NotificationRequest notificationRequest)
        {
            // An empty string is treated the same as null, so generation runs for both.
            if (!String.IsNullOrEmpty(notificationRequest.Content.TextContent))
            {
                return notificationRequest.Content.TextContent;
            }

            string documentContent = documentGenerationService.GenerateAsTextContent(notificationRequest.Details.DocumentGenerationDetails);
            return documentContent;
        }
    }
}
