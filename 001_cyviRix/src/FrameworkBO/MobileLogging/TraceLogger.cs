/*
 * Implements IMobileLog by writing to System.Diagnostics.Trace, so output goes to whatever trace
 * listeners are configured. Each level has an on/off property: Message and MessageFormat always
 * write, and the other methods write only when their level is enabled. Because the properties
 * default to false, a new instance writes only Message and MessageFormat output until levels are
 * turned on. The exception overloads put the exception's message first, then the caller's message
 * in quotes.
 */
using System;

namespace FrameworkBO.MobileLogging
{
    public class TraceLogger : IMobileLog
    {
        public void Message(string message)
        {
            // Trace.Write adds no line terminator, so consecutive messages run together on one
            // line.
            System.Diagnostics.Trace.Write(message);
        }

        public void MessageFormat(string format, params object[] args)
        {
            System.Diagnostics.Trace.Write(string.Format(format, args));
        }

        public void Debug(string message)
        {
            System.Diagnostics.Trace.WriteIf(IsDebugEnabled, message);
        }

        public void Debug(string message, Exception exception)
        {
            // The text is formatted before WriteIf checks the flag, so the exception is read even
            // when Debug is off. Example: message "Save" with exception message "Timeout" gives
            // EXCEPTION: Timeout. "Save".
            System.Diagnostics.Trace.WriteIf(
                IsDebugEnabled,
                string.Format("EXCEPTION: {1}. \"{0}\"", message, exception.Message));
        }

        public void DebugFormat(string format, params object[] args)
        {
            System.Diagnostics.Trace.WriteIf(IsDebugEnabled, string.Format(format, args));
        }

        public void Info(string message)
        {
            if (IsInfoEnabled)
            {
                // TraceInformation writes an information event, unlike the Debug methods, which
                // use plain Write.
                System.Diagnostics.Trace.TraceInformation(message);
            }
        }

        /// <summary>
        /// A call with a message and an Exception binds to this overload rather than the params
        /// one, because Exception is a better match than object[].
        /// </summary>
        public void Info(string message, Exception exception)
        {
            if (IsInfoEnabled)
            {
                // The message is passed as a format argument, so braces inside it are not treated
                // as placeholders.
                System.Diagnostics.Trace.TraceInformation(
                    "EXCEPTION: {1}. \"{0}\"",
                    new object[] { message, exception.Message });
            }
        }

        public void Info(string format, params object[] args)
        {
            if (IsInfoEnabled)
            {
                System.Diagnostics.Trace.TraceInformation(format, args);
            }
        }

        public void Warn(string message)
        {
            if (IsWarnEnabled)
            {
                System.Diagnostics.Trace.TraceWarning(message);
            }
        }

        public void Warn(string message, Exception exception)
        {
            if (IsWarnEnabled)
            {
                System.Diagnostics.Trace.TraceWarning(
                    "EXCEPTION: {1}. \"{0}\"",
                    new object[] { message, exception.Message });
            }
        }

        public void Warn(string format, params object[] args)
        {
            if (IsWarnEnabled)
            {
                System.Diagnostics.Trace.TraceInformation(format, args);
            }
        }

        public void Error(string message)
        {
            if (IsErrorEnabled)
            {
                System.Diagnostics.Trace.TraceError(message);
            }
        }

        /// <summary>
        /// Of the exception overloads, only this one includes the stack trace.
        /// </summary>
        public void Error(string message, Exception exception)
        {
            if (IsErrorEnabled)
            {
                // The message, exception text and stack trace are joined and passed as a single
                // format argument, so braces in any of them are written as they are.
                System.Diagnostics.Trace.TraceError(
                    "{0}", new object[] { message + "\r\n" + exception.Message + "\r\n" + exception.StackTrace });
            }
        }

        public void Error(string format, params object[] args)
        {
            if (IsErrorEnabled)
            {
                System.Diagnostics.Trace.TraceError(format, args);
            }
        }

        public void Fatal(string message)
        {
            if (IsFatalEnabled)
            {
                // Trace.Fail reports through each listener's Fail method, which for the default
                // listener acts like a failed assertion, not an ordinary trace event.
                System.Diagnostics.Trace.Fail(message);
            }
        }

        public void Fatal(string message, Exception exception)
        {
            if (IsFatalEnabled)
            {
                System.Diagnostics.Trace.Fail(string.Format("EXCEPTION: {1}. \"{0}\"", message, exception.Message));
            }
        }

        public void Fatal(string format, params object[] args)
        {
            if (IsFatalEnabled)
            {
                System.Diagnostics.Trace.Fail(string.Format(format, args));
            }
        }

        /// <summary>
        /// Each flag gates only its own level; enabling Error does not also enable Warn or Fatal.
        /// </summary>
        public bool IsDebugEnabled { get; set; }
        public bool IsInfoEnabled { get; set; }
        public bool IsWarnEnabled { get; set; }
        public bool IsErrorEnabled { get; set; }
        public bool IsFatalEnabled { get; set; }
    }
}
