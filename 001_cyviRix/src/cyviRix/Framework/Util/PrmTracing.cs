using System;
using System.Diagnostics;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// The product's trace source ("cyviRix"): writes errors, information and verbose traces when its level allows.
    /// </summary>
    public static class PrmTracing
    {
        private static readonly TraceSource Source = new TraceSource("cyviRix", SourceLevels.Warning);

        public static bool IsTraceErrorEnabled => Source.Switch.ShouldTrace(TraceEventType.Error);

        public static bool IsTraceInformationEnabled => Source.Switch.ShouldTrace(TraceEventType.Information);

        public static bool IsTraceVerboseEnabled => Source.Switch.ShouldTrace(TraceEventType.Verbose);

        public static void TraceError(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Error, 0, format, args);
        }

        public static void TraceError(Exception exception, string message)
        {
            TraceEvent(TraceEventType.Error, 0, message + Environment.NewLine + exception);
        }

        public static void TraceInformation(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Information, 0, format, args);
        }

        public static void TraceVerbose(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Verbose, 0, format, args);
        }

        public static void TraceEvent(TraceEventType eventType, int id, string format, params object[] args)
        {
            if (args == null || args.Length == 0)
            {
                Source.TraceEvent(eventType, id, format);
            }
            else
            {
                Source.TraceEvent(eventType, id, format, args);
            }
        }
    }
}
