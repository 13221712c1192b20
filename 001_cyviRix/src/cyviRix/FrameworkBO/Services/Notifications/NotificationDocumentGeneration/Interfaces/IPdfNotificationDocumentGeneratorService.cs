/*
 * Generates a notification document as a byte array from document generation details.
 */
using cyviRix.FrameworkBO.Services.DocumentGeneration.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Interfaces
{
    public interface IPdfNotificationDocumentGeneratorService
    {
        byte[] Generate(DocumentGenerationDetailsDto documentGenerationDetailsDto);
    }
}
