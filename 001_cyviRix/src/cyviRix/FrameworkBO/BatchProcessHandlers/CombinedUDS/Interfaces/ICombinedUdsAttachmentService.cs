/*
 * Declares saving spreadsheet bytes for a report definition as an attachment in the given object
 * context, returning a Guid.
 */
using cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Models;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Interfaces
{
    public interface ICombinedUdsAttachmentService
    {
        Guid SaveSpreadsheetAsAnAttachment(ObjectContext objectContext, byte[] content, CombinedUdsReportDefinition reportDefinition);
    }
}
