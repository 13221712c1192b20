using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using cyviRix.Framework.Context;
using cyviRix.Framework.Replication;
using cyviRix.Framework.Util;
using log4net;

namespace cyviRix.FrameworkBO.Replication
{
    /// <summary>
    /// How replication treats a failure: which ones are worth another attempt (deadlocks, timeouts, broken
    /// channels, rows whose parent hasn't arrived yet), which end the run, and how failed items are reported
    /// in the FailedToCommitTables XML the master and the cache server exchange.
    /// </summary>
    public static class ReplicationExceptionUtil
    {
        /// <summary>Attempts a retry loop makes (0..MaxAttempts-1).</summary>
        private const int MaxAttempts = 5;

        private static readonly Regex ConstraintName = new Regex("constraint \"(?<name>[^\"]+)\"", RegexOptions.IgnoreCase);

        /// <summary>
        /// Whether the failed attempt (0-based) may be tried again: only for retryable failures and while
        /// attempts remain; waits a little longer before each further attempt.
        /// </summary>
        public static bool HandleRetry(Exception exception, int attempt)
        {
            if (exception == null || IsFatalException(exception) || attempt >= MaxAttempts - 1)
            {
                return false;
            }
            if (!IsRetryableException(exception) && !IsDisposeAndCloseConection(exception))
            {
                return false;
            }
            Thread.Sleep(200 * (attempt + 1));
            return true;
        }

        /// <summary>Failures nothing can recover from: out of memory, a stack overflow, an aborted thread.</summary>
        public static bool IsFatalException(Exception exception)
        {
            return PRMReplicationUtil.IsExceptionOfType(exception, typeof(OutOfMemoryException))
                || PRMReplicationUtil.IsExceptionOfType(exception, typeof(StackOverflowException))
                || PRMReplicationUtil.IsExceptionOfType(exception, typeof(ThreadAbortException))
                || PRMReplicationUtil.IsExceptionOfType(exception, typeof(AccessViolationException));
        }

        /// <summary>
        /// Failures that may pass on another attempt: deadlock victims, timeouts, lost connections, and
        /// inserts whose referenced (FOREIGN KEY) row is not there yet.
        /// </summary>
        public static bool IsRetryableException(Exception exception)
        {
            return RetryableSqlExceptionMapper.IsRetryableException(exception)
                || Chain(exception).Any(e => HasMessage(e, "deadlock") || HasMessage(e, "FOREIGN KEY constraint"));
        }

        /// <summary>A delete refused because other rows still reference the row (REFERENCE constraint).</summary>
        public static bool IsReferenceConstraintException(Exception exception)
        {
            return Chain(exception).Any(e => HasMessage(e, "REFERENCE constraint"));
        }

        /// <summary>A row refused by a unique index or a foreign key.</summary>
        public static bool IsFK_UniqueIndexException(Exception exception)
        {
            return Chain(exception).Any(e => (e is SqlException && (((SqlException)e).Number == 2601 || ((SqlException)e).Number == 2627))
                || HasMessage(e, "unique index") || HasMessage(e, "duplicate key") || HasMessage(e, "FOREIGN KEY constraint"));
        }

        /// <summary>Whether the WCF channel or the connection the failure came through must be closed rather than reused.</summary>
        public static bool IsDisposeAndCloseConection(Exception exception)
        {
            return Chain(exception).Any(e => e is CommunicationException || e is TimeoutException || e is ObjectDisposedException
                || (e is DbException && !(e is SqlException && ((SqlException)e).Number == 547)));
        }

        /// <summary>
        /// For a failed WCF call: true when the caller must rethrow (not a channel failure, or the last attempt);
        /// otherwise asks the caller to count and size its batches again (a smaller batch may get through).
        /// </summary>
        public static bool IsCommunicationFaultedException(Exception exception, int attempt, ref bool changeCacheCountAndCount)
        {
            bool communication = Chain(exception).Any(e => e is CommunicationException || e is TimeoutException);
            if (!communication || attempt >= MaxAttempts - 1)
            {
                return true;
            }
            changeCacheCountAndCount = true;
            return false;
        }

        /// <summary>After the retry loop: throws the last failure when every attempt failed.</summary>
        public static void ThrowIfExceptionSet(string source, int attempts, Exception exception, ILog logger)
        {
            if (exception == null)
            {
                return;
            }
            Logging.LogError(logger, string.Format("{0} failed after {1} attempt(s).", source, attempts), exception);
            throw exception;
        }

        public static bool IsConnectionOpen(IDbConnection connection)
        {
            return connection != null && connection.State != ConnectionState.Closed;
        }

        /// <summary>The names of the constraints the failures name (FK_Child_Parent, ...), each once.</summary>
        public static List<string> FKRelations(IEnumerable<Exception> exceptions)
        {
            return exceptions.SelectMany(Chain).SelectMany(e => ConstraintName.Matches(e.Message).Cast<Match>())
                .Select(m => m.Groups["name"].Value).Distinct().ToList();
        }

        /// <summary>
        /// The delete items of the reference-constraint failures, to be applied again; the list is emptied
        /// for the next round. Returns how many items are to be retried.
        /// </summary>
        public static int GetRetryDeleteElements(DBContext dbContext, PRMReplicationUtil replicationUtil, ref List<ExceptionInfo> exceptionInfoList, ref List<XmlElement> retryElements)
        {
            XmlDocument document = new XmlDocument();
            foreach (string item in exceptionInfoList.Where(s => IsReferenceConstraintException(s.FaultException)).SelectMany(s => s.FailedToCommitItems).Distinct())
            {
                XmlDocumentFragment fragment = document.CreateDocumentFragment();
                fragment.InnerXml = item;
                XmlElement element = fragment.FirstChild as XmlElement;
                if (element != null)
                {
                    retryElements.Add(element);
                }
            }
            exceptionInfoList.Clear();
            return retryElements.Count;
        }

        /// <summary>
        /// The message for failures left after the retries; their items go into failedToCommitXML, delete
        /// items refused by a reference constraint under REFERENCE_Constraint, the others under Exception.
        /// </summary>
        public static string LogCommitException(DBContext dbContext, PRMReplicationUtil replicationUtil, List<ExceptionInfo> exceptionInfoList, ref string failedToCommitXML)
        {
            StringBuilder message = new StringBuilder("Failed to commit replication items.");
            StringBuilder reference = new StringBuilder();
            StringBuilder other = new StringBuilder();
            foreach (ExceptionInfo info in exceptionInfoList)
            {
                message.AppendLine().Append(info.FaultException.Message).Append(" (").Append(info.FailedToCommitItems.Count).Append(" item(s))");
                StringBuilder section = IsReferenceConstraintException(info.FaultException) ? reference : other;
                info.FailedToCommitItems.ForEach(s => section.Append(s));
            }
            StringBuilder xml = new StringBuilder("<FailedToCommitTables>");
            if (reference.Length > 0)
            {
                xml.Append("<REFERENCE_Constraint>").Append(reference).Append("</REFERENCE_Constraint>");
            }
            if (other.Length > 0)
            {
                xml.Append("<Exception>").Append(other).Append("</Exception>");
            }
            failedToCommitXML = FailedToCommitXML(failedToCommitXML, xml.Append("</FailedToCommitTables>").ToString());
            return message.ToString();
        }

        /// <summary>Joins two FailedToCommitTables documents: the sections of the second are added to the first's.</summary>
        public static string FailedToCommitXML(string failedToCommitXML, string moreFailedToCommitXML)
        {
            if (string.IsNullOrEmpty(moreFailedToCommitXML) || !moreFailedToCommitXML.StartsWith("<FailedToCommitTables"))
            {
                return failedToCommitXML;
            }
            if (string.IsNullOrEmpty(failedToCommitXML) || !failedToCommitXML.StartsWith("<FailedToCommitTables"))
            {
                return moreFailedToCommitXML;
            }
            XmlDocument target = new XmlDocument();
            target.LoadXml(failedToCommitXML);
            XmlDocument source = new XmlDocument();
            source.LoadXml(moreFailedToCommitXML);
            foreach (XmlElement section in source.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                XmlElement existing = target.DocumentElement[section.Name];
                if (existing == null)
                {
                    target.DocumentElement.AppendChild(target.ImportNode(section, true));
                    continue;
                }
                foreach (XmlNode child in section.ChildNodes)
                {
                    existing.AppendChild(target.ImportNode(child, true));
                }
            }
            return target.OuterXml;
        }

        /// <summary>
        /// The statements that lift a unique index for a merge (undoSqlList: disable it) and put it back
        /// afterwards (sqlList: rebuild it).
        /// </summary>
        public static void GenerateUniqueIndexSql(string tableName, string indexName, List<string> sqlList, List<string> undoSqlList)
        {
            undoSqlList.Add(string.Format("ALTER INDEX [{0}] ON [dbo].[{1}] DISABLE", indexName, tableName));
            sqlList.Add(string.Format("ALTER INDEX [{0}] ON [dbo].[{1}] REBUILD", indexName, tableName));
        }

        private static IEnumerable<Exception> Chain(Exception exception)
        {
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                yield return e;
            }
        }

        private static bool HasMessage(Exception exception, string text)
        {
            return exception.Message != null && exception.Message.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
