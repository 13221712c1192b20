/*
 * Renders document generation details to PDF bytes through the shared document generation service,
 * attaching save settings built fresh on each call. Unlike the Html and Text generators, it
 * returns byte[] and takes the details directly rather than a whole NotificationRequest.
 */
using static FrameworkBO.FormattingTemplates.TemplateInterpreter;
using FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Interfaces;
using cyviRix.FrameworkBO.Services.DocumentGeneration.Interfaces;
using cyviRix.FrameworkBO.Services.DocumentGeneration.Models;
using System;


namespace FrameworkBO.Server.Notifications.NotificationDocumentGeneration
{
    public class PdfNotificationDocumentGeneratorService : IPdfNotificationDocumentGeneratorService
    {
        private readonly IDocumentGenerationService documentGenerationService;

        public PdfNotificationDocumentGeneratorService(IDocumentGenerationService documentGenerationService)
        {
            this.documentGenerationService = documentGenerationService;
        }

        public byte[] Generate(DocumentGenerationDetailsDto documentGenerationDetailsDto)
        {
            // Settings are rebuilt per call so CreationDateTime reflects the time of this
            // generation, not the time the service was constructed.
            DocumentSaveSettings documentSaveSettings = CreateDocumentSaveSettings();
            byte[] pdfData = documentGenerationService.GenerateAsPdfContent(documentGenerationDetailsDto, documentSaveSettings);
            return pdfData;
        }

        private DocumentSaveSettings CreateDocumentSaveSettings()
        {
            // Title, author and subject are fixed for every PDF; the creation time is taken as
            // local time from DateTime.Now.
            DocumentSaveSettings saveSettings = new DocumentSaveSettings
            {
                Title = "Patient Marketing Notification",
                CreationDateTime = DateTime.Now,
                Author = "Dralano",
                Subject = "Notification"
            };

            return saveSettings;
        }
    }
}
