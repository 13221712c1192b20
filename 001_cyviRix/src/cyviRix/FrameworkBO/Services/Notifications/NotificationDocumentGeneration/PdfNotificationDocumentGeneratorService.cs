/*
 * Produces a PDF as a byte array from document generation details through the shared document
 * generation service. The document metadata is fixed and does not depend on the request.
 */
using System;
using static FrameworkBO.FormattingTemplates.TemplateInterpreter;
using cyviRix.FrameworkBO.Services.DocumentGeneration.Interfaces;
using cyviRix.FrameworkBO.Services.DocumentGeneration.Models;
using cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Interfaces;

namespace cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration
{
    public class PdfNotificationDocumentGeneratorService
        : IPdfNotificationDocumentGeneratorService
    {
        private readonly IDocumentGenerationService documentGenerationService;

        public PdfNotificationDocumentGeneratorService(IDocumentGenerationService documentGenerationService)
        {
            this.documentGenerationService = documentGenerationService;
        }

        /// <summary>
        ///     Generate PDF Document.
        /// </summary>
        /// <param name="documentGenerationDetailsDto">Contains Data used to generate document.</param>
        /// <returns>PDF Document as a byte array.</returns>
        public byte[] Generate(DocumentGenerationDetailsDto documentGenerationDetailsDto)
        {
            // New settings are built on every call, so CreationDateTime is the local time of each
            // generation.
            var documentSaveSettings = CreateDocumentSaveSettings();
            return documentGenerationService.GenerateAsPdfContent(documentGenerationDetailsDto, documentSaveSettings);
        }

        private DocumentSaveSettings CreateDocumentSaveSettings()
        {
            // Title, author and subject are constants, so every PDF from this service carries the
            // same metadata.
            var documentSaveSettings = new DocumentSaveSettings
            {
                Title = "Patient Marketing Notification",
                CreationDateTime = DateTime.Now,
                Author = "Dralano",
                Subject = "Notification"
            };
            return documentSaveSettings;
        }
    }
}
