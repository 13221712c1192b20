using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using BoldReports.Web;
using BoldReports.Writer;
using cyviRix.Framework.Audit;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.Framework.Reporting
{
    /// <summary>
    /// Runs reports on the local machine; every report it produces is audited with the parameters it ran with.
    /// </summary>
    public class PrmLocalReportPrinter : IDisposable
    {
        private ListReport report;

        /// <summary>Takes the report (with its current definition) that the next export runs.</summary>
        public void Initialize(ListReport report)
        {
            this.report = report;
        }

        /// <summary>Runs the report's definition with the parameters through the report writer and returns the PDF.</summary>
        public byte[] ExportReportBytes(IDBContext dbContext, NameValueCollection parameters)
        {
            var writer = new ReportWriter();
            using (var definition = new MemoryStream(Encoding.UTF8.GetBytes(report.Rdl ?? string.Empty)))
            {
                writer.LoadReport(definition);
            }
            writer.SetParameters(parameters.AllKeys
                .Select(key => new ReportParameter { Name = key, Values = new List<string> { parameters[key] } }).ToList());
            using (var output = new MemoryStream())
            {
                writer.Save(output, WriterFormat.PDF);
                Audit(report, parameters, "generated", "PDF");
                return output.ToArray();
            }
        }

        public void Dispose()
        {
            report = null;
        }

        /// <summary>
        /// Writes a "printrpt" audit entry: the report's name, what was done with it ("generated", "printed"),
        /// the output format and the parameters it ran with.
        /// </summary>
        public static void Audit(ListReport report, NameValueCollection parameters, string action, string format)
        {
            string parameterText = parameters == null
                ? string.Empty
                : string.Join(", ", parameters.AllKeys.Select(key => key + "=" + parameters[key]));
            Auditing.WriteAudit($"Report {report.Name} {action} ({format}) {parameterText}".TrimEnd(), "printrpt");
        }
    }
}
