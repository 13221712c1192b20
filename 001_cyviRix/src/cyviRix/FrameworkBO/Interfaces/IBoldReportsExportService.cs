/*
 * Declares two export overloads keyed by report and RDL Guids, taking the format as a
 * ReportExportFormat or as a plain string.
 */
using System;
using System.Collections.Specialized;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IBoldReportsExportService
    {
        ReportFileDetail Export(Guid reportId, Guid rdlId, NameValueCollection criteria, ReportExportFormat exportFormat);
        ReportFileDetail Export(Guid reportId, Guid rdlId, NameValueCollection filterValues, string exportFormat);
    }
}
