/*
 * Holds the settings of one combined UDS report as get-only properties set once in the
 * constructor, so a definition cannot change after it is made.
 */
using AppService.Core.Models.BatchProcess;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Models
{
    /// <summary>
    /// One report of the combined UDS set: its ids, table title, display position, file name and query timeout.
    /// </summary>
    public class CombinedUdsReportDefinition
    {
        /// <summary>
        /// Arguments are stored unchanged: null strings stay null, and reportQueryTimeoutSeconds is
        /// not range-checked, so zero or a negative value reaches whatever reads it.
        /// </summary>
        public CombinedUdsReportDefinition(string reportId, CombinedUdsReportTypeEnums reportType, CombinedUdsReports.CombinedUdsReportInstanceEnums reportInstance, string tableTitle,
            CombinedUdsReports.ReportDisplayOrderEnums displayOrder, string reportRdlId, string spreadSheetFileName, int reportQueryTimeoutSeconds)
        {
            ReportId = reportId;
            ReportType = reportType;
            ReportInstance = reportInstance;
            TableTitle = tableTitle;
            DisplayOrder = displayOrder;
            ReportRdlId = reportRdlId;
            SpreadSheetFileName = spreadSheetFileName;
            ReportQueryTimeoutSeconds = reportQueryTimeoutSeconds;
        }

        public string ReportId { get; }
        public CombinedUdsReportTypeEnums ReportType { get; }
        public CombinedUdsReports.CombinedUdsReportInstanceEnums ReportInstance { get; }
        public string TableTitle { get; }
        public CombinedUdsReports.ReportDisplayOrderEnums DisplayOrder { get; }
        public string ReportRdlId { get; }
        public string SpreadSheetFileName { get; }
        public int ReportQueryTimeoutSeconds { get; }
    }
}
