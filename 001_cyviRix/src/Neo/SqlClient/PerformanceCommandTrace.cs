/*
 * Times one database command with a stopwatch started at construction and, on disposal, traces the
 * recorded phase marks with the total and the command text.
 */
using System;
using System.Data;
using System.Diagnostics;
using Neo.Core;

namespace Neo.SqlClient
{
    /// <summary>Times one command (open, execute, read) and traces the times with its text when disposed.</summary>
    public sealed class PerformanceCommandTrace : IDisposable
    {
        readonly NeoTracing trace;
        readonly string name;
        readonly IDbCommand command;
        readonly Stopwatch stopwatch = Stopwatch.StartNew();
        long open, execute, read;

        public PerformanceCommandTrace(NeoTracing trace, string name, IDbCommand command)
        {
            this.trace = trace;
            this.name = name;
            this.command = command;
        }

        /// <summary>
        /// Marks are milliseconds since construction, not phase lengths: calls at 5, 17 and 40 ms
        /// with disposal at 41 log open 5, execute 17, read 40, total 41, and a mark never called
        /// logs 0.
        /// </summary>
        public void Open() { open = stopwatch.ElapsedMilliseconds; }
        public void Execute() { execute = stopwatch.ElapsedMilliseconds; }
        public void Read() { read = stopwatch.ElapsedMilliseconds; }

        public void Dispose()
        {
            stopwatch.Stop();
            trace.TraceInformation("{0}: open {1} ms, execute {2} ms, read {3} ms, total {4} ms: {5}", name, open, execute, read, stopwatch.ElapsedMilliseconds, command.CommandText);
        }
    }
}
