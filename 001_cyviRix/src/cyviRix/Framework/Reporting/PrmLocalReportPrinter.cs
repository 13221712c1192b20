using System;
using System.Collections.Specialized;
using System.Linq;
using cyviRix.Framework.Audit;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.Framework.Reporting
{
    /// <summary>
    /// Runs reports on the local machine; every report it produces is audited with the parameters it ran with.
    /// </summary>
    public class PrmLocalReportPrinter
    {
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
