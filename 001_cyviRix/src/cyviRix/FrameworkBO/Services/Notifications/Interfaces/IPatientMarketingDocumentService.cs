/*
 * Declares rendering a marketing document as PDF content for viewing, from either an RTF or a text
 * source. Each is located by the batch process uid and the batch process detail uid.
 */
using System;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Interfaces
{
    public interface IPatientMarketingDocumentService
    {
        NotificationDocumentContent GetRtfDocumentAsPdfForViewing(Guid batchProcessUid, Guid batchProcessDetailUid);

        NotificationDocumentContent GetTextDocumentAsPdfForViewing(Guid batchProcessUid, Guid batchProcessDetailUid);
    }
}
