using System;
using System.Threading;

namespace cyviRix.Framework.Net
{
    /// <summary>
    /// Marks a call to another server (a WCF call of replication) for its duration, so the thread knows it is
    /// waiting on a server: InProgress counts the calls under way on the thread.
    /// </summary>
    public sealed class CallToServer : IDisposable
    {
        [ThreadStatic]
        private static int _depth;

        private bool _disposed;

        public CallToServer()
        {
            _depth++;
        }

        /// <summary>The calls to a server under way on this thread.</summary>
        public static int InProgress { get { return _depth; } }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                _depth--;
            }
        }
    }
}
