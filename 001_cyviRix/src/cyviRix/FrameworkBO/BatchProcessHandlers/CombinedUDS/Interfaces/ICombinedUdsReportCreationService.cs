/*
 * Declares turning a DataSet and its fetch parameters into a spreadsheet saved as an attachment,
 * returning a Guid, and reading a report's query timeout in seconds.
 */
using cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Models;
using Neo.Core;
using System;
using System.Data;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Interfaces
{
    public interface ICombinedUdsReportCreationService
    {
        Guid CreateSpreadSheetAndSaveAsAttachment(ObjectContext objectContext, DataSet dataSet, object[] fetchParams, BatchProcessDetailCreationDetails creationDetails);
        int GetReportQueryTimeoutSeconds(ObjectContext objectContext, CombinedUdsReportDefinition reportDefinition);
    }
}
