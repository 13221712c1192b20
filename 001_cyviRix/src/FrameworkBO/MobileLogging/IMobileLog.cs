using System;

namespace FrameworkBO.MobileLogging
{
    /// <summary>
    /// The logger the mobile Web API code writes to (PrmTraceLogger, TraceLogger).
    /// </summary>
    public interface IMobileLog
    {
        void Message(string message);
        void MessageFormat(string format, params object[] args);
        void Debug(string message);
        void Debug(string message, Exception exception);
        void DebugFormat(string format, params object[] args);
        void Info(string message);
        void Info(string message, Exception exception);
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

    /// <summary>
    /// Hands out the current mobile logger (MobileLogFactory).
    /// </summary>
    public interface IMobileLogFactory
    {
        IMobileLog GetCurrent();
    }

    /// <summary>
    /// Holds the logger shared by the mobile code; the tracing logger until the start sets another.
    /// </summary>
    public static class MobileLogger
    {
        public static IMobileLog Current { get; set; } = new PrmTraceLogger();
    }
}
