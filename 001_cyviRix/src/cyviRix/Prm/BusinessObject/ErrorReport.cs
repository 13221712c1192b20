/*
 * Entity for a stored error report, plus a static helper that turns an exception into one saved
 * row. ReportException opens its own object context and fills in the machine name, message,
 * assembly version and full exception text. It then builds a multi-line report and saves before
 * the context is disposed, so the row is written apart from any pending work in the caller's
 * context.
 */
using System;
using Neo.Core;
using Neo.Framework;
using System.Diagnostics;
using System.Text;
using cyviRix.Framework.Interfaces;

namespace cyviRix.Prm.BusinessObject
{
    public class ErrorReport : EntityObject
    {
        public string ComputerName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Message { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Report { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Text { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Version { get { return GetValue<string>(); } set { SetValue(value); } }

        /// <summary>Stores an error report row for the exception (saved in a context of its own).</summary>
        public static void ReportException(IDBContext dbContext, Exception ex, StackTrace stackTrace, string notes, string userName = null, string source = null, string additionalInformation = null)
        {
            using (ObjectContext context = dbContext.GetObjectContext("ErrorReport", true))
            {
                ErrorReport errorReport = new ErrorReportFactory(context).CreateObject();
                errorReport.ComputerName = Environment.MachineName;
                // Non-empty notes replace the exception's message; ex must not be null, since its
                // Message and ToString are read unconditionally.
                errorReport.Message = string.IsNullOrEmpty(notes) ? ex.Message : notes;
                // The version reported is that of the assembly containing ErrorReport, whatever
                // assembly the caller lives in.
                errorReport.Version = typeof(ErrorReport).Assembly.GetName().Version.ToString();
                errorReport.Text = ex.ToString();
                StringBuilder report = new StringBuilder();
                // Lines go in this order: source, user, additional information, exception, stack
                // trace. Null or empty ones are skipped, so a null userName adds no User line.
                foreach (string line in new[] { source, userName == null ? null : "User: " + userName, additionalInformation, ex.ToString(), stackTrace?.ToString() })
                {
                    if (!string.IsNullOrEmpty(line))
                        report.AppendLine(line);
                }
                errorReport.Report = report.ToString();
                context.SaveChanges();
            }
        }
    }

    public class ErrorReportFactory : ObjectFactory<ErrorReport>
    {
        public ErrorReportFactory(ObjectContext context) : base(context) { }
    }
}
