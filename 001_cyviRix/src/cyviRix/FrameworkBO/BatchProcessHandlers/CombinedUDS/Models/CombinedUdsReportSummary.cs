namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Models
{
    /// <summary>
    /// The summary of one generated combined UDS report.
    /// </summary>
    public class CombinedUdsReportSummary
    {
    }
}
