/*
 * Produces the HTML body of a notification. A request that already carries HTML content is
 * returned as is. Otherwise the request's document generation details are rendered to HTML by the
 * injected document generation service. It is one of the string generators that the dispatcher
 * selects by NotificationDocumentationType.
 */
using FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Interfaces;
using FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Models;
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Services.DocumentGeneration.Interfaces;
using cyviRix.FrameworkBO.Services.DocumentGeneration.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using System;

namespace FrameworkBO.Server.Notifications.NotificationDocumentGeneration
{
    /// <summary>
    /// nameof yields "Html", so the instance id matches the Html member of
    /// NotificationDocumentationType.
    /// </summary>
    [InstanceType(ClassName = "HtmlNotificationDocumentGeneratorService", InstanceId = nameof(NotificationDocumentationType.Html))]
    public class HtmlNotificationDocumentGeneratorService : INotificationDocumentGeneratorService
    {
        private readonly IDocumentGenerationService documentGenerationService;

        public HtmlNotificationDocumentGeneratorService(IDocumentGenerationService documentGenerationService)
        {
            this.documentGenerationService = documentGenerationService;
        }

        public string Generate(NotificationRequest notificationRequest)
        {
            // Null and empty both count as absent; a prebuilt body wins and no generation call is
            // made.
            if (!String.IsNullOrEmpty(notificationRequest.Content.HtmlContent))
            {
                NotificationLogger.Current.Info($"HtmlNotificationDocumentGenerator: using already created HTML document.");
                return notificationRequest.Content.HtmlContent;
            }

            string documentContent = documentGenerationService.GenerateAsHtmlContent(notificationRequest.Details.DocumentGenerationDetails);
            return documentContent ;
        }
    }
}
