/*
 * Holds the process-wide INotificationLog in a static slot and hands out a do-nothing log until
 * one is assigned. Current never returns null: it gives the assigned log or the shared DefaultLog.
 * Assigning a different instance replaces the slot and sets IsLogSet, and nothing resets that
 * flag. Assigning null after a real log makes Current return the default again while IsLogSet
 * stays true.
 */
using System;

namespace cyviRix.FrameworkBO.ServerLogging.NotificationLogging
{
    public class NotificationLogger
    {
        /// <summary>
        /// Created once with the type and shared by every reader of Current while no log is
        /// assigned.
        /// </summary>
        private static readonly INotificationLog DefaultLog = new DefaultNotifcationLog();
     
        private static INotificationLog current;
        
        public static INotificationLog Current
        {
            get { return current ?? DefaultLog; }

            set
            {
                // Compares references. Reassigning the same instance changes nothing, and
                // assigning null while still unset is a no-op that leaves IsLogSet false.
                if (current != value)
                {
                    current = value;
                    IsLogSet = true;
                }
            }
        }

        /// <summary>
        /// Lets callers tell whether a log was ever assigned, since Current alone never reveals it
        /// by returning null.
        /// </summary>
        public static bool IsLogSet { get; private set; }

        /// <summary>
        /// Discards every write, and every Is...Enabled flag is false, so callers that check a flag
        /// before formatting skip that work entirely.
        /// </summary>
        private class DefaultNotifcationLog : INotificationLog
        {
            public void Message(string message)
            {
            }

            public void MessageFormat(string format, params object[] args)
            {
            }

            public void Debug(string message)
            {
            }

            public void Debug(string message, Exception exception)
            {
            }

            public void DebugFormat(string format, params object[] args)
            {
            }

            public void Info(string message)
            {
            }

            public void Info(string message, Exception exception)
            {
            }

            public void Info(string format, params object[] args)
            {
            }

            public void Warn(string message)
            {
            }

            public void Warn(string message, Exception exception)
            {
            }

            public void Warn(string format, params object[] args)
            {
            }

            public void Error(string message)
            {
            }

            public void Error(string message, Exception exception)
            {
            }

            public void Error(string format, params object[] args)
            {
            }

            public void Fatal(string message)
            {
            }

            public void Fatal(string message, Exception exception)
            {
            }

            public void Fatal(string format, params object[] args)
            {
            }

            public bool IsDebugEnabled
            {
                get
                {
                    return false;
                }
            }

            public bool IsInfoEnabled
            {
                get
                {
                    return false;
                }
            }

            public bool IsWarnEnabled
            {
                get
                {
                    return false;
                }
            }

            public bool IsErrorEnabled
            {
                get
                {
                    return false;
                }
            }

            public bool IsFatalEnabled
            {
                get
                {
                    return false;
                }
            }
        }
    }
}
