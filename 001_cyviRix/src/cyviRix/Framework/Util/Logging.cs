using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Core;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// The product's log4net loggers and helpers that write messages, errors and exceptions through them.
    /// </summary>
    public static class Logging
    {
        /// <summary>The framework's general logger.</summary>
        public static ILog MyLogger => LogManager.GetLogger("cyviRix");

        /// <summary>The application server's logger.</summary>
        public static ILog MyAppLogger => LogManager.GetLogger("PRMAppServer");

        /// <summary>The logger named after the calling class.</summary>
        public static ILog MyClassLogger
        {
            get
            {
                Type caller = new StackFrame(1, false).GetMethod()?.DeclaringType;
                return caller != null ? LogManager.GetLogger(caller) : MyLogger;
            }
        }

        /// <summary>The folder the log files are written to (beside the program, "Logs").</summary>
        public static string LogFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");

        public static ILog GetDefaultLogger()
        {
            return MyLogger;
        }

        public static ILog GetLogger(string name)
        {
            return LogManager.GetLogger(Assembly.GetCallingAssembly(), name);
        }

        /// <summary>The named logger, set to log from the given level up.</summary>
        public static ILog GetLogger(string name, Level level)
        {
            ILog log = LogManager.GetLogger(Assembly.GetCallingAssembly(), name);
            if (log.Logger is log4net.Repository.Hierarchy.Logger hierarchyLogger)
            {
                hierarchyLogger.Level = level;
            }
            return log;
        }

        public static void LogMessage(ILog logger, string message, Exception exception = null)
        {
            (logger ?? MyLogger).Info(message, exception);
        }

        public static void LogWarning(ILog logger, string message, Exception exception = null)
        {
            (logger ?? MyLogger).Warn(message, exception);
        }

        public static void LogError(ILog logger, string message, Exception exception = null)
        {
            (logger ?? MyLogger).Error(message, exception);
        }

        public static void LogException(ILog logger, string message, Exception exception)
        {
            (logger ?? MyLogger).Error(message, exception);
        }

        public static void LogException(string message, Exception exception)
        {
            LogException(MyLogger, message, exception);
        }
    }
}
