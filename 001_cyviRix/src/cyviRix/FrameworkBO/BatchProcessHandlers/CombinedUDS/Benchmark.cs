/*
 * Times a span of work with a stopwatch that starts when Start builds the instance. Either elapsed
 * method stops the shared stopwatch, so each Benchmark yields one reading; later calls to either
 * method get the not-running sentinel.
 */
namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS
{
    using System;
    using System.Diagnostics;

    public class Benchmark
    {
        private readonly Stopwatch _stopwatch;

        public static Benchmark Start()
        {
            return new Benchmark();
        }

        public long ElapsedTimeInMilliseconds()
        {
            // A stopwatch that is no longer running means a reading was already taken, so 0 is
            // returned, not the earlier elapsed time.
            if (!_stopwatch.IsRunning)
            {
                return 0;
            }

            _stopwatch.Stop();

            return _stopwatch.ElapsedMilliseconds;
        }

        public TimeSpan ElapsedTime()
        {
            if (!_stopwatch.IsRunning)
            {
                // TimeSpan.MinValue marks the already-read case here, where the millisecond method
                // returns 0.
                return TimeSpan.MinValue;
            }

            _stopwatch.Stop();

            return _stopwatch.Elapsed;
        }

        private Benchmark()
        {
            _stopwatch = new Stopwatch();
            _stopwatch.Start();
        }
    }
}
