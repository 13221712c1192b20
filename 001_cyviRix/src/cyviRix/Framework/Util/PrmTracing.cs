/*
 * Wraps one System.Diagnostics TraceSource per instance and routes error, information and verbose
 * messages to it. Callers can test the level checks before building a costly message.
 */
using System;
using System.Diagnostics;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// A named trace source of the product (e.g. "DirectMessage", "WebApi"): writes errors, information and verbose
    /// traces when its level allows.
    /// </summary>
    public class PrmTracing
    {
        private readonly TraceSource source;

        public PrmTracing() : this("cyviRix") { }

        public PrmTracing(string name)
        {
            // Warning is only the default level. A switch configured for this source name in the
            // application config replaces it; without one, Information and Verbose are filtered
            // out.
            source = new TraceSource(name, SourceLevels.Warning);
        }

        public bool IsTraceErrorEnabled => source.Switch.ShouldTrace(TraceEventType.Error);

        public bool IsTraceInformationEnabled => source.Switch.ShouldTrace(TraceEventType.Information);

        public bool IsTraceVerboseEnabled => source.Switch.ShouldTrace(TraceEventType.Verbose);

        public void TraceError(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Error, 0, format, args);
        }

        public void TraceError(Exception exception, string message)
        {
            // The exception's ToString, with message and stack trace, follows the message on a new
            // line. No args are passed, so braces in either text are not read as format items.
            TraceEvent(TraceEventType.Error, 0, message + Environment.NewLine + exception);
        }

        public void TraceInformation(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Information, 0, format, args);
        }

        public void TraceVerbose(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Verbose, 0, format, args);
        }

        public void TraceEvent(TraceEventType eventType, int id, string format, params object[] args)
        {
            // Without args the text goes out unformatted, so a message holding braces does not
            // throw a FormatException; with args it is formatted as String.Format would.
            if (args == null || args.Length == 0)
            {
                source.TraceEvent(eventType, id, format);
            }
            else
            {
                source.TraceEvent(eventType, id, format, args);
            }
        }
    }
}
