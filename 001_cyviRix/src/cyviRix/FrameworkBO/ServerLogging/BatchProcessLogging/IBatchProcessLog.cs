/*
 * Defines the batch-process logging contract as one method set per severity (Debug, Info, Warn,
 * Error, Fatal) plus a level-less Message. Each severity has plain, exception and format forms,
 * and an Is…Enabled flag lets callers skip building costly messages.
 */
using System;

namespace cyviRix.FrameworkBO.ServerLogging.BatchProcessLogging {
	public interface IBatchProcessLog  {
		void Message(string message);
      void MessageFormat(string format, params Object[] args);
		void Debug(string message);
		void Debug(string message, Exception exception);
		void DebugFormat(string format, params Object[] args);
		void Info(string message);
		void Info(string message, Exception exception);
		/// <summary>
		/// The format overload shares its name with Info(string) and Info(string, Exception). C#
		/// overload resolution sends Info("done") to the plain form, because it matches without
		/// expanding params, and sends Info("failed", ex) to the exception form, so args only bind
		/// here when other values follow the format.
		/// </summary>
		void Info(string format, params Object[] args);
		void Warn(string message);
		void Warn(string message, Exception exception);
		void Warn(string format, params Object[] args);
		void Error(string message);
		void Error(string message, Exception exception);
		void Error(string format, params Object[] args);
		void Fatal(string message);
		void Fatal(string message, Exception exception);
		void Fatal(string format, params Object[] args);

		bool IsDebugEnabled { get; }         
		bool IsInfoEnabled { get; }         
		bool IsWarnEnabled { get; }         
		bool IsErrorEnabled { get; }         
		bool IsFatalEnabled { get; }         
	}
}
