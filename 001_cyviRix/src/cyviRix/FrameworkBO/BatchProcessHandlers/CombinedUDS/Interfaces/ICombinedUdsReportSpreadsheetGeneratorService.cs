/*
 * Declares rendering a DataSet for a list report, with its fetch parameters, into spreadsheet
 * bytes.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System.Data;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Interfaces
{
    public interface ICombinedUdsReportSpreadsheetGeneratorService
    {
        byte[] GenerateSpreadsheet(ObjectContext objectContext, DataSet dataSet, ListReport report, object[] fetchParams);
    }
}
