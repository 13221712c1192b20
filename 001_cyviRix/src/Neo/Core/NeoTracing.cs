using System;
using System.Diagnostics;
using System.Linq;

namespace Neo.Core
{
    /// <summary>
    /// Traces of one category (a TraceSwitch of that name, set in the config file: 3 = information), and the text of
    /// call parameters for messages and traces.
    /// </summary>
    public class NeoTracing
    {
        readonly TraceSwitch traceSwitch;

        public NeoTracing(string category)
        {
            Category = category;
            traceSwitch = new TraceSwitch(category, category);
        }

        public string Category { get; private set; }
        public bool IsTraceInformationEnabled { get { return traceSwitch.TraceInfo; } }

        public void TraceInformation(string format, params object[] args)
        {
            if (IsTraceInformationEnabled)
                Trace.TraceInformation(Category + ": " + format, args);
        }

        public void TraceError(Exception e, string format, params object[] args)
        {
            if (traceSwitch.TraceError)
                Trace.TraceError(Category + ": " + string.Format(format, args) + Environment.NewLine + e);
        }

        /// <summary>"a, b, c"; with <paramref name="namedPairs"/> the array alternates names and values: "@a=1, @b=2".</summary>
        public static string ConvertParametersToString(object[] parameters, bool namedPairs)
        {
            if (parameters == null)
                return string.Empty;
            Func<object, string> text = v => v == null || v == DBNull.Value ? "NULL" : v is string || v is Guid || v is DateTime ? "'" + v + "'" : v.ToString();
            if (!namedPairs)
                return string.Join(", ", parameters.Select(text));
            return string.Join(", ", Enumerable.Range(0, (parameters.Length + 1) / 2)
                .Select(i => parameters[2 * i] + "=" + (2 * i + 1 < parameters.Length ? text(parameters[2 * i + 1]) : "")));
        }
    }
}
