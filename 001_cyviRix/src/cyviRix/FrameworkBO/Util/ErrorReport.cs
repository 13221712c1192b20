using System;
using System.Diagnostics;
using System.Threading.Tasks;
using cyviRix.Framework.Interfaces;

namespace cyviRix.FrameworkBO.Util
{
    /// <summary>
    /// Reports an exception as an error report row without holding up the caller; the returned
    /// task ends when the row is saved.
    /// </summary>
    public static class ErrorReport
    {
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
