/*
 * Supplies logging for code that works against IMobileLog. MobileLogFactory hands out the shared
 * MobileLogger.Current. PrmTraceLogger is a second implementation: Message and MessageFormat go to
 * the default Logging logger, and every leveled call goes to one PrmTracing source named "WebApi".
 * Its levels map as Debug to verbose, Info to information, Warn to warning, Error to error and
 * Fatal to critical.
 */
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using cyviRix.Framework.Util;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Neo.Core;

namespace FrameworkBO.MobileLogging
{
    public class MobileLogFactory : IMobileLogFactory
    {
        public IMobileLog GetCurrent()
        {
            return MobileLogger.Current;
        }

    }
    public class PrmTraceLogger : IMobileLog
    {
        /// <summary>
        /// One tracing source per logger instance, created with the instance and never replaced.
        /// </summary>
        readonly PrmTracing _logger = new PrmTracing("WebApi");

        public void Message(string message)
        {
            Logging.LogMessage(Logging.GetDefaultLogger(), message);
        }

        /// <summary>
        /// string.Format runs here, before logging, so a bad format string throws at the caller.
        /// </summary>
        public void MessageFormat(string format, params object[] args)
        {
            Logging.LogMessage(Logging.GetDefaultLogger(), string.Format(format, args));
        }

        public void Debug(string message)
        {
            _logger.TraceVerbose(message);
        }

        public void Debug(string message, Exception exception)
        {
            // The template puts the exception text first and the quoted message second, e.g.
            // "EXCEPTION: timeout. \"save failed\"". Uses exception.Message, so exception must not
            // be null.
            _logger.TraceVerbose("EXCEPTION: {1}. \"{0}\"", message, exception.Message);
        }

        public void DebugFormat(string format, params object[] args)
        {
            _logger.TraceVerbose(format, args);
        }

        public void Info(string message)
        {
            _logger.TraceInformation(message);
        }

        public void Info(string message, Exception exception)
        {
            _logger.TraceInformation("EXCEPTION: {1}. \"{0}\"", message, exception.Message);
        }

        /// <summary>
        /// A single-string call binds to Info(string), and a call with an Exception binds to the
        /// exception overload, so this params form only catches other argument lists.
        /// </summary>
        public void Info(string format, params object[] args)
        {
            _logger.TraceInformation(format, args);
        }

        public void Warn(string message)
        {
            _logger.TraceEvent(TraceEventType.Warning, 0, message);
        }

        public void Warn(string message, Exception exception)
        {
            _logger.TraceEvent(TraceEventType.Warning, 0, "EXCEPTION: {1}. \"{0}\"", message, exception.Message);
        }

        public void Warn(string format, params object[] args)
        {
            _logger.TraceEvent(TraceEventType.Warning, 0, format, args);
        }

        public void Error(string message)
        {
            _logger.TraceError(message);
        }

        public void Error(string message, Exception exception)
        {
            _logger.TraceError(exception, message);
        }

        public void Error(string format, params object[] args)
        {
            _logger.TraceError(format, args);
        }


        public void Fatal(string message)
        {
            _logger.TraceEvent(TraceEventType.Critical, 0, message);
        }

        public void Fatal(string message, Exception exception)
        {
            // Unlike the other exception overloads, Convert.ToString gives the exception's full
            // ToString text, and an empty string for null.
            _logger.TraceEvent(TraceEventType.Critical, 0, "EXCEPTION: {1}. \"{0}\"", message, Convert.ToString(exception));
        }


        public void Fatal(string format, params object[] args)
        {
            _logger.TraceEvent(TraceEventType.Critical, 0, format, args);
        }

        public bool IsDebugEnabled
        {
            get { return _logger.IsTraceVerboseEnabled; }
        }

        public bool IsInfoEnabled
        {
            get { return _logger.IsTraceInformationEnabled; }
        }

        /// <summary>
        /// Warn, Error and Fatal all read the same error-level flag.
        /// </summary>
        public bool IsWarnEnabled
        {
            get { return _logger.IsTraceErrorEnabled; }
        }

        public bool IsErrorEnabled
        {
            get { return _logger.IsTraceErrorEnabled; }
        }

        public bool IsFatalEnabled
        {
            get { return _logger.IsTraceErrorEnabled; }
        }
    }
}
