/*
 * Declares building a report summary from a DataTable for a report definition and batch process,
 * and converting a summary to and from an XML string.
 */
using cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Interfaces;
using cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Models;
using System;
using System.Data;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Interfaces
{
    public interface ICombinedUdsSummaryService
    {
        CombinedUdsReportSummary CreateReportSummary(CombinedUdsReportDefinition reportDefinition, DataTable table, Guid batchProcessUid);
        string SummaryToXml(CombinedUdsReportSummary summary);
        CombinedUdsReportSummary XmlToSummary(string xmlString);
    }
}
