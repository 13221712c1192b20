using System;
using System.Diagnostics;
using cyviRix.Framework.Util;

namespace cyviRix.Framework.Service
{
    /// <summary>
    /// Times a task for the length of a using block; with trace set, logs the task and its duration when it ends.
    /// </summary>
    public class TaskManagerUsing : IDisposable
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private readonly bool _trace;

        public TaskManagerUsing(TaskBase task, bool trace)
        {
            Task = task;
            _trace = trace;
        }

        public TaskBase Task { get; }

        /// <summary>Milliseconds since the task started.</summary>
        public int Duration => (int)_stopwatch.ElapsedMilliseconds;

        public void Dispose()
        {
            _stopwatch.Stop();
            if (_trace)
            {
                Logging.LogMessage(Logging.MyLogger, Task + " took " + Duration + " ms");
            }
        }
    }
}
