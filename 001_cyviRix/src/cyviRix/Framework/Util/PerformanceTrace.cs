using System;
using System.Diagnostics;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// Times a block (using) and traces its duration and the samples taken in it.
    /// </summary>
    public class PerformanceTrace : IDisposable
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        public PerformanceTrace(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>Traces the time from the start to this point, labelled.</summary>
        public void AddSample(string label)
        {
            PrmTracing.TraceVerbose("{0} {1}: {2} ms", Name, label, _stopwatch.ElapsedMilliseconds);
        }

        public void Dispose()
        {
            _stopwatch.Stop();
            PrmTracing.TraceVerbose("{0}: {1} ms", Name, _stopwatch.ElapsedMilliseconds);
        }
    }
}
