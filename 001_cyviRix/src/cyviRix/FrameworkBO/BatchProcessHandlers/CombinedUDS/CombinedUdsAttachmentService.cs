/*
 * Stores a generated combined UDS spreadsheet as an attachment and hands back the new attachment's
 * Guid. Building the creation data and persisting it are left to the injected attachment creation
 * service, within the caller's ObjectContext. The report definition supplies only the file name.
 */
namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS
{
   using Models;
   using Interfaces;
   using Neo.Core;
   using Prm.BusinessObject;
   using FrameworkBO.Services.Attachments.Interfaces;
   using FrameworkBO.Services.Attachments.Models;

   public class CombinedUdsAttachmentService : ICombinedUdsAttachmentService
    {
        private readonly IAttachmentCreationService _attachmentCreationService;

        public CombinedUdsAttachmentService(IAttachmentCreationService attachmentCreationService)
        {
            _attachmentCreationService = attachmentCreationService;
        }

        public System.Guid SaveSpreadsheetAsAnAttachment(ObjectContext objectContext, byte[] content, CombinedUdsReportDefinition reportDefinition)
        {
            // Data is built with the scheduled-report attachment type and the literal format
            // string "xlxs". The raw spreadsheet bytes are passed through unchanged. The trailing
            // false and two nulls fill the factory's remaining optional inputs.
            AttachmentCreationData data =
                AttachmentCreationData.CreateAttachmentCreationData(SystemGuid.AttachmentTypeScheduledReport,
                                                                    "xlxs",     //contentFormat
                                                                    reportDefinition.SpreadSheetFileName,
                                                                    content,
                                                                    false,
                                                                    null,
                                                                    null);


            // CreateAttachmentOnly is given the caller's context, so whether and when the
            // attachment is saved depends on that context and the service.
            Attachment attachment = _attachmentCreationService.CreateAttachmentOnly(objectContext, data);

            return attachment.AttachmentUid;
        }
    }
}
