/*
 * Declares PDF generation that returns raw bytes from document generation details, unlike the
 * string-returning generators.
 */
using cyviRix.FrameworkBO.Services.DocumentGeneration.Models;

namespace FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Interfaces
{
    public interface IPdfNotificationDocumentGeneratorService
    {
        byte[] Generate(DocumentGenerationDetailsDto documentGenerationDetailsDto);
    }
}
