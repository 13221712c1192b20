/*
 * Sends IBatchProcessLog calls to the log4net logger named by BatchProcessLoggerName. It fetches
 * that logger through Logging.GetLogger on every call. The static CreateWithLoggingLevel overloads
 * read the level from the product parameter "BatchProcess.LoggingLevel". They pass that level with
 * a logger name to Logging.GetLogger, discard the result, and install a new instance as
 * BatchProcessLogger.Current. One of these must run before batch code logs; until then, calls go
 * to the no-op default.
 */
using System;
using Neo.Core;

using cyviRix.Framework.Util;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Framework;
using log4net.Core;

namespace cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging
{
    public class Log4NetBatchProcessLogger : IBatchProcessLog
    {
        /// <summary>
        /// Name of the log4net logger that every instance writes to, and the default name passed
        /// when the level is set.
        /// </summary>
        public const string BatchProcessLoggerName = "BatchProcessLogging"; 

        public void Message(string message)
        {
            // Plain messages go through the shared Logging helper rather than a level method, so
            // their level is set there and not here.
            Logging.LogMessage(Logger, message);
        }

        public void MessageFormat(string format, params object[] args)
        {
            // Formatting happens here, before the call, so a placeholder index beyond the supplied
            // args throws FormatException.
            Logging.LogMessage(Logger, string.Format(format, args));
        }

        public void Debug(string message)
        {
            Logger.Debug(message);
        }

        public void Debug(string message, Exception exception)
        {
            Logger.Debug(message, exception);
        }

        public void DebugFormat(string format, params object[] args)
        {
            // Formats eagerly even when debug output is disabled; callers can check IsDebugEnabled
            // first to avoid that cost.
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
        /// Formatting is deferred to log4net's InfoFormat. A call with a message and an Exception
        /// binds to the exception overload, not to this one.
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
        /// Looked up on every access rather than cached, so level changes made through
        /// Logging.GetLogger are picked up by existing instances.
        /// </summary>
        private log4net.ILog Logger
        {
            get
            {
                return Logging.GetLogger(BatchProcessLoggerName);
            }
        }

        /// <summary>
        /// These pass through to log4net, so they reflect the level applied by
        /// CreateWithLoggingLevel.
        /// </summary>
        public bool IsDebugEnabled { get { return Logger.IsDebugEnabled; } }
        public bool IsInfoEnabled { get { return Logger.IsInfoEnabled; } }
        public bool IsWarnEnabled { get { return Logger.IsWarnEnabled; } }
        public bool IsErrorEnabled { get { return Logger.IsErrorEnabled; } }
        public bool IsFatalEnabled { get { return Logger.IsFatalEnabled; } }

        /// <summary>
        /// The level is applied to loggerName, but the installed instance always writes to
        /// BatchProcessLoggerName.
        /// </summary>
        public static void CreateWithLoggingLevel(ObjectContext objectContext, string loggerName = Log4NetBatchProcessLogger.BatchProcessLoggerName)
        {
            var level = GetLoggingLevel(objectContext);
            // The return value is not used; the call matters only for applying the level to the
            // named logger.
            var ignoreLogger = Logging.GetLogger(loggerName, level);
            BatchProcessLogger.Current = new Log4NetBatchProcessLogger();
        }

        /// <summary>
        /// Opens its own ObjectContext just to read the level and disposes it before returning. The
        /// installed logger does not hold on to it.
        /// </summary>
        public static void CreateWithLoggingLevel(IDBContext dbContext, string loggerName = Log4NetBatchProcessLogger.BatchProcessLoggerName)
        {
            using (ObjectContext objectContext = dbContext.GetObjectContext("BatchProcessPatientMarketingRepository.GetDetails", true))
            {
                var level = GetLoggingLevel(objectContext);
                var ignoreLogger = Logging.GetLogger(loggerName, level);
                BatchProcessLogger.Current = new Log4NetBatchProcessLogger();
            }
        }

        private static Level GetLoggingLevel(Neo.Core.ObjectContext objectContext)
        {
            var listProductParameterFactory = new ListProductParameterFactory(objectContext);
            // A missing parameter row falls back to Info, the same result as an empty value.
            var listProductParameter = listProductParameterFactory.FindFirst("ParameterName = 'BatchProcess.LoggingLevel'");
            if (listProductParameter == null)
            {
                return Level.Info;
            }
            return ConvertParameterToLevel(listProductParameter.StringValue);
        }

        /// <summary>
        /// Matching ignores case, so "debug" gives Debug. Null or empty gives Info. Any other text,
        /// such as "Fatal" or "Verbose", gives Warn.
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
