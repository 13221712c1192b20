/*
 * Export formats with fixed integers; PDF is zero and so the default.
 */
namespace cyviRix.FrameworkBO.Interfaces
{
    public enum ReportExportFormat
    {
        PDF = 0,
        WORD = 1,
        EXCEL = 2,
        CSV = 3
    }
}
