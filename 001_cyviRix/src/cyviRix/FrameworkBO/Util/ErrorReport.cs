using System;
using System.Diagnostics;
using System.Threading.Tasks;
using cyviRix.Framework.Interfaces;

namespace cyviRix.FrameworkBO.Util
{
    /// <summary>
    /// Reports an exception as an error report row without holding up the caller; the returned
    /// task ends when the row is saved. An instance builds the report text of one exception
    /// (source, notes, exception, stack) without saving it.
    /// </summary>
    public class ErrorReport
    {
        private readonly Exception exception;
        private readonly StackTrace stackTrace;
        private readonly string source;

        public ErrorReport(Exception ex, StackTrace stackTrace, string source)
        {
            exception = ex;
            this.stackTrace = stackTrace;
            this.source = source;
        }

        /// <summary>The report text that <see cref="LoadException"/> built.</summary>
        public string Report { get; private set; }

        /// <summary>Builds the report text from the exception, with the notes after the source.</summary>
        public void LoadException(string notes)
        {
            var report = new System.Text.StringBuilder();
            foreach (string line in new[] { source, notes, exception?.ToString(), stackTrace?.ToString() })
            {
                if (!string.IsNullOrEmpty(line))
                    report.AppendLine(line);
            }
            Report = report.ToString();
        }

        public static Task ReportException(IDBContext dbContext, Exception ex, StackTrace stackTrace, string notes, string userName = null, string source = null, string additionalInformation = null)
        {
            return Task.Run(() => cyviRix.Prm.BusinessObject.ErrorReport.ReportException(dbContext, ex, stackTrace, notes, userName, source, additionalInformation));
        }

        /// <summary>As above, for a caller that holds its database context as a plain context (the Web API's error logging).</summary>
        public static Task ReportException(IContext context, Exception ex, StackTrace stackTrace, string notes, string userName = null, string source = null, string additionalInformation = null)
        {
            return ReportException((IDBContext)context, ex, stackTrace, notes, userName, source, additionalInformation);
        }
    }
}
