/*
 * Routes notification logging to one named log4net logger and installs itself as the process-wide
 * notification log, using a level read from a product parameter. Every instance member fetches the
 * logger named NotificationLoggerName through Logging.GetLogger, so instances hold no state of
 * their own. Both CreateWithLoggingLevel overloads resolve the level through GetLoggingLevel,
 * which reads the Notification.LoggingLevel row and maps its text with ConvertParameterToLevel.
 * They then pass that level with the logger name to Logging.GetLogger, and only after that assign
 * a new instance to NotificationLogger.Current. Whatever loggerName is passed, the instance still
 * writes through NotificationLoggerName.
 */
using System;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using log4net;
using log4net.Core;
using Neo.Core;

namespace cyviRix.FrameworkBO.ServerLogging.NotificationLogging
{
    public class Log4NetNotificationLogger : INotificationLog
    {
        /// <summary>
        /// Logger name read by every instance member, and the default loggerName of both factory
        /// methods.
        /// </summary>
        public const string NotificationLoggerName = "NotificationLogging";

        /// <summary>
        /// Message and MessageFormat go through Logging.LogMessage with a null third argument, not
        /// through a level method of ILog.
        /// </summary>
        public void Message(string message)
        {
            Logging.LogMessage(Logger, message, null);
        }

        /// <summary>
        /// Formats with string.Format before logging, so a format with more placeholders than args
        /// throws FormatException here.
        /// </summary>
        public void MessageFormat(string format, params object[] args)
        {
            Logging.LogMessage(Logger, string.Format(format, args), null);
        }

        public void Debug(string message)
        {
            Logger.Debug(message);
        }

        public void Debug(string message, Exception exception)
        {
            Logger.Debug(message, exception);
        }

        /// <summary>
        /// Formats eagerly even when debug output is off. Check IsDebugEnabled first when building
        /// args is costly.
        /// </summary>
        public void DebugFormat(string format, params object[] args)
        {
            Logger.Debug(string.Format(format, args));
        }

        public void Info(string message)
        {
            Logger.Info(message);
        }

        public void Info(string message, Exception exception)
        {
            Logger.Info(message, exception);
        }

        /// <summary>
        /// A call with only a string binds to Info(string), and a string plus an Exception binds to
        /// Info(string, Exception). Only other argument lists reach this params overload; the same
        /// holds for Warn, Error and Fatal. These overloads leave formatting to ILog's ...Format
        /// methods.
        /// </summary>
        public void Info(string format, params object[] args)
        {
            Logger.InfoFormat(format, args);
        }

        public void Warn(string message)
        {
            Logger.Warn(message);
        }

        public void Warn(string message, Exception exception)
        {
            Logger.Warn(message, exception);
        }

        public void Warn(string format, params object[] args)
        {
            Logger.WarnFormat(format, args);
        }

        public void Error(string message)
        {
            Logger.Error(message);
        }

        public void Error(string message, Exception exception)
        {
            Logger.Error(message, exception);
        }

        public void Error(string format, params object[] args)
        {
            Logger.ErrorFormat(format, args);
        }

        public void Fatal(string message)
        {
            Logger.Fatal(message);
        }

        public void Fatal(string message, Exception exception)
        {
            Logger.Fatal(message, exception);
        }

        public void Fatal(string format, params object[] args)
        {
            Logger.FatalFormat(format, args);
        }

        /// <summary>
        /// The Is...Enabled flags read the named logger's state at call time, not a value captured
        /// when the instance was made.
        /// </summary>
        public bool IsDebugEnabled
        {
            get
            {
                return Logger.IsDebugEnabled;
            }
        }

        public bool IsInfoEnabled
        {
            get
            {
                return Logger.IsInfoEnabled;
            }
        }

        public bool IsWarnEnabled
        {
            get
            {
                return Logger.IsWarnEnabled;
            }
        }

        public bool IsErrorEnabled
        {
            get
            {
                return Logger.IsErrorEnabled;
            }
        }

        public bool IsFatalEnabled
        {
            get
            {
                return Logger.IsFatalEnabled;
            }
        }

        /// <summary>
        /// Looked up again on every access and never cached, so all instances share whatever logger
        /// Logging.GetLogger returns for this name.
        /// </summary>
        private ILog Logger
        {
            get
            {
                return Logging.GetLogger(NotificationLoggerName);
            }
        }

        /// <summary>
        /// Creates the log4net implementation and sets the logging level based PRM parameters.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="loggerName">Name of the logger.</param>
        public static void CreateWithLoggingLevel(ObjectContext objectContext, string loggerName = NotificationLoggerName)
        {
            // A null context returns before anything is assigned. Current then keeps its earlier
            // value, or the no-op default if none was set.
            if (objectContext == null)
            {
                return;
            }

            // The level is resolved before the instance is published. If the parameter lookup
            // throws, Current is not replaced and the exception reaches the caller.
            Logging.GetLogger(loggerName, GetLoggingLevel(objectContext));
            NotificationLogger.Current = new Log4NetNotificationLogger();
        }

        /// <summary>
        /// Creates the log4net implementation and sets the logging level based PRM parameters.
        /// </summary>
        /// <param name="dbContext">The database context.</param>
        /// <param name="loggerName">Name of the logger.</param>
        public static void CreateWithLoggingLevel(IDBContext dbContext, string loggerName = NotificationLoggerName)
        {
            if (dbContext == null)
            {
                return;
            }

            // The object context is opened from dbContext just for the level lookup and disposed
            // when the block ends.
            using (var objectContext = dbContext.GetObjectContext(nameof(Log4NetNotificationLogger), true))
            {
                // Any exception from the lookup or the assignment is caught and not rethrown. This
                // overload therefore returns normally even when Current was left unchanged.
                try
                {
                    Logging.GetLogger(loggerName, GetLoggingLevel(objectContext));
                    NotificationLogger.Current = new Log4NetNotificationLogger();
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }
        }

        /// <summary>
        /// A null context gives Off and a missing Notification.LoggingLevel row gives Info.
        /// Otherwise the row's StringValue is converted.
        /// </summary>
        private static Level GetLoggingLevel(ObjectContext objectContext)
        {
            if (objectContext == null)
            {
                return Level.Off;
            }
            var factory = new ListProductParameterFactory(objectContext);
            // FindFirst takes a filter expression, so if several rows share this name only the
            // first match is used.
            ListProductParameter parameter = factory.FindFirst("ParameterName = 'Notification.LoggingLevel'");
            if (parameter == null)
            {
                return Level.Info;
            }

            return ConvertParameterToLevel(parameter.StringValue);
        }

        /// <summary>
        /// Matching ignores case, so "debug" and "DEBUG" both give Debug. Null or empty gives Info,
        /// but any other unrecognised text, for example "Fatal" or "Off", falls through to Warn.
        /// </summary>
        private static Level ConvertParameterToLevel(string level)
        {
            if (string.IsNullOrEmpty(level))
            {
                return Level.Info;
            }
            if (string.Compare(level, "Error", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Level.Error;
            }
            if (string.Compare(level, "Warn", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Level.Warn;
            }
            if (string.Compare(level, "Info", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Level.Info;
            }
            if (string.Compare(level, "Debug", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Level.Debug;
            }
            return Level.Warn;
        }
    }
}
