/*
 * Holds one process-wide IBatchProcessLog in a static field. Callers read Current without null
 * checks: until a log is assigned, it returns a private no-op log that swallows every call and
 * reports every level as disabled. Assigning a different instance sets IsLogSet to true, and
 * IsLogSet never goes back to false.
 */
using System;
using Neo.Framework;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging
{
    public class BatchProcessLogger
    {
        /// <summary>
        /// Shared by every thread and caller in the process; null means no log has been assigned
        /// yet.
        /// </summary>
        private static IBatchProcessLog current;

        public static IBatchProcessLog Current
        {
            get
            {
                // Falls back to the no-op log whenever the field is null, including after null has
                // been assigned explicitly.
                return current ?? DefaultLog;
            }
            set
            {
                // Assigning the instance that is already current changes nothing, so IsLogSet
                // stays as it was.
                if (current != value)
                {
                    current = value;
                    // Also set when the new value is null, so IsLogSet can be true while Current
                    // returns the no-op default.
                    IsLogSet = true;
                }
            }
        }

        /// <summary>
        /// Records that Current has been assigned at least once; it does not show which log is
        /// active.
        /// </summary>
        public static bool IsLogSet { get; private set; }

        /// <summary>
        /// The default singleton instance of ILog used when the underlaying may not be setup yet
        /// </summary>
        private static readonly IBatchProcessLog DefaultLog = new DefaultBatchProcessLog();

        /// <summary>
        /// Default implementation of ILog that does nothing (ie all methods are no-op)
        /// </summary>
        private class DefaultBatchProcessLog : IBatchProcessLog
        {
            public void Message(string message) { }
            public void MessageFormat(string format, params object[] args) { }

            public void Debug(string message) { }
            public void Debug(string message, Exception exception) { }
            public void DebugFormat(string format, params object[] args) { }

            public void Info(string message) { }
            public void Info(string message, Exception exception) { }
            public void Info(string format, params object[] args) { }

            public void Warn(string message) { }
            public void Warn(string message, Exception exception) { }
            public void Warn(string format, params object[] args) { }

            public void Error(string message) { }
            public void Error(string message, Exception exception) { }
            public void Error(string format, params object[] args) { }

            public void Fatal(string message) { }
            public void Fatal(string message, Exception exception) { }
            public void Fatal(string format, params object[] args) { }

            /// <summary>
            /// Reporting every level as disabled lets callers skip building costly messages while
            /// no real log is set.
            /// </summary>
            public bool IsDebugEnabled { get { return false; } }
            public bool IsInfoEnabled { get { return false; } }
            public bool IsWarnEnabled { get { return false; } }
            public bool IsErrorEnabled { get { return false; } }
            public bool IsFatalEnabled { get { return false; } }
        }
    }
}
