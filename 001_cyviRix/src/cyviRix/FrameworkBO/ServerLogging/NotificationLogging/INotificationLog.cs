/*
 * Defines the notification logging contract with the same member set as the batch-process log: a
 * level-less Message, plain, exception and format forms for each severity, and Is…Enabled flags.
 * Keeping the two contracts identical lets one adapter class implement both.
 */
using System;

namespace cyviRix.FrameworkBO.ServerLogging.NotificationLogging {
    public interface INotificationLog {
        void Message(string message);
        void MessageFormat(string format, params object[] args);
        void Debug(string message);
        void Debug(string message, Exception exception);
        void DebugFormat(string format, params object[] args);
        void Info(string message);
        void Info(string message, Exception exception);
        /// <summary>
        /// Info("x") binds to Info(string) and Info("x", ex) to the Exception form, because C#
        /// prefers those over expanding params; a format call therefore needs at least one argument
        /// after the format string to reach this overload.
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
