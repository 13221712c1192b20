/*
 * Logging contract for batch processing with plain Message and Debug, Info, Warn, Error and Fatal
 * levels, plus a flag per level saying whether that level is enabled. Each level takes a message,
 * a message with an exception, or a format string with arguments.
 */
using System;

namespace cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging
{
    public interface IBatchProcessLog
    {
        void Message(string message);

        void MessageFormat(string format, params object[] args);

        void Debug(string message);

        void Debug(string message, Exception exception);

        void DebugFormat(string format, params object[] args);

        void Info(string message);

        void Info(string message, Exception exception);

        /// <summary>
        /// For Info, Warn, Error and Fatal the format overload shares the method name, so a call
        /// passing a string and an Exception binds to the exception overload, not the format one.
        /// </summary>
        void Info(string format, params object[] args);

        void Warn(string message);

        void Warn(string message, Exception exception);

        void Warn(string format, params object[] args);

        void Error(string message);

        void Error(string message, Exception exception);

        void Error(string format, params object[] args);

        void Fatal(string message);

        void Fatal(string message, Exception exception);

        void Fatal(string format, params object[] args);

        bool IsDebugEnabled { get; }

        bool IsInfoEnabled { get; }

        bool IsWarnEnabled { get; }

        bool IsErrorEnabled { get; }

        bool IsFatalEnabled { get; }
    }
}
