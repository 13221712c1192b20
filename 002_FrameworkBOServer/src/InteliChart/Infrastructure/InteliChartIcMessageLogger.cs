/*
 * Persists InteliChart send and receive results as IcMessageLog rows and queries those rows back
 * for summaries. A payload write copies a PayloadContext into a new row, trims RawSend and
 * RawReturn per the payload config, saves, writes the row's IcMessageLogUid back onto the context
 * and logs the outcome. The error writers build a derived PayloadContext and reuse that path, so a
 * child error row can cite its parent's uid only if the parent was written that way first. Read
 * methods run raw SQL through SelectSingleResultSet with names from GetNames, and
 * CreateErrorMessage turns grouped counts into one summary line.
 */
using SqlHelper = cyviRix.FrameworkBO.Util.InteliChart.SqlHelper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.InteliChart;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Database;
using Neo.Extensions;
using Newtonsoft.Json;
using static cyviRix.Framework.Exceptions.ErrorMessage;
using static cyviRix.FrameworkBO.Util.InteliChart.SqlHelper;
using static cyviRix.Framework.Util.StringExtensions;

namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    public class InteliChartIcMessageLogger : IInteliChartIcMessageLogger
    {
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IInteliChartLogger _logger;
        /// <summary>
        /// Read on every payload write to decide whether raw payloads are kept and how far they are
        /// shortened.
        /// </summary>
        private readonly IIcMessageLogPayloadConfig _messageLogPayloadConfig;

        public InteliChartIcMessageLogger(IAppServerDbContext dbContextProvider, IInteliChartLogger logger, IIcMessageLogPayloadConfig messageLogPayloadConfig)
        {
            _dbContextProvider    = dbContextProvider;
            _logger               = logger;
            _messageLogPayloadConfig = messageLogPayloadConfig;
        }

        public void WriteTo_IcMessageLog(PayloadContext payloadContext)
        {
            // Each call opens its own NoAudit context, creates one row and disposes the context
            // when done.
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext("InteliChartIcMessageLogger.WriteTo_IcMessageLog").NoAudit())
            {
                var messageObjectId = payloadContext.MessageObjectId;
                var messageLogFactory = new IcMessageLogFactory(objectContext);
                var entry = 
                    messageLogFactory.CreateObject();
                    // SuccessfullyTransmitted is true only for SendResult Success; every other
                    // result type is recorded as a failure.
                    entry.SuccessfullyTransmitted = payloadContext.SendResult == SendResponseResultType.Success;
                    // Raw payloads may be replaced by an empty string or shortened, depending on
                    // the config read in TruncateRawSend and TruncateRawReturn.
                    entry.RawSend = TruncateRawSend(payloadContext.RawSend);
                    entry.RawReturn = TruncateRawReturn(payloadContext.RawReturn);
                    entry.MessageName = payloadContext.MessageName;
                    entry.MessageCategory = payloadContext.MessageCategory;
                    entry.WebApiDirectory = payloadContext.WebApiDirectory;
                    entry.DiagnosticMessage = payloadContext.DiagnosticMessage;

                    // Nullable context values are copied only when present, so absent ones keep
                    // whatever value the new entity starts with.
                    if (messageObjectId != null)
                    {
                        entry.MessageObjectId = messageObjectId.Value;
                    }

                    if (payloadContext.StatusCode != null)
                    {
                        entry.HttpStatusCode = (int)payloadContext.StatusCode;
                    }

                    if (payloadContext.SentDateTime != null)
                    {
                        entry.SentDateTime = payloadContext.SentDateTime.Value;
                    }

                    if (payloadContext.RepliedDateTime != null)
                    {
                        entry.RepliedDateTime = payloadContext.RepliedDateTime.Value;
                    }

                    if (payloadContext.CallsLeftPerMinute != null)
                    {
                        entry.CallsLeftPerMinute = payloadContext.CallsLeftPerMinute.Value;
                    }

                    objectContext.SaveChanges();

                    // Written back after SaveChanges so a later error row, built by
                    // WriteReceivedUpdateProcessingErrorToIcMessageLog, can cite this row as its
                    // parent.
                    payloadContext.IcMessageLogUid = entry.IcMessageLogUid;
                    LogSendResult(entry);
            }
        }

        /// <summary>
        /// Unlike the PayloadContext overload, values are stored as given: no raw-payload trimming,
        /// no MessageObjectId, no uid handed back, and nulls are assigned directly.
        /// </summary>
        public void WriteTo_IcMessageLog(CreateMessageLogParameters parameters)
        {
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext("InteliChartIcMessageLogger.WriteTo_IcMessageLog").NoAudit())
            {
                var entry = objectContext.CreateObject<IcMessageLog>();
                entry.SuccessfullyTransmitted   = parameters.SuccessfullyTransmitted;
                entry.RawSend                   = parameters.RawSend;
                entry.RawReturn                 = parameters.RawReturn;
                entry.MessageName               = parameters.MessageName;
                entry.MessageCategory           = parameters.MessageCategory;
                entry.WebApiDirectory           = parameters.WebApiDirectory;
                entry.DiagnosticMessage         = parameters.DiagnosticMessage;
                entry.HttpStatusCode            = (int?)parameters.HttpStatusCode;
                entry.SentDateTime              = parameters.SentDateTime;
                entry.RepliedDateTime           = parameters.RepliedDateTime;
                entry.CallsLeftPerMinute        = parameters.CallsLeftPerMinute;

                objectContext.SaveChanges();

                LogSendResult(entry);
            }
        }

        /// <summary>
        /// Write receivedUpdate processing error to the IC message log.
        /// </summary>
        public void WritePatientIntakeUpdateErrorToIcMessageLog(PayloadContext payloadContext, IIcPatientIntakeUpdateDto updateDto, Guid messageObjectId, string resultMessage)
        {
            // The update DTO is serialized to JSON and stored as the error row's RawReturn,
            // keeping the rejected content beside the message.
            var rawReturn = JsonConvert.SerializeObject(updateDto);
            WriteReceivedUpdateProcessingErrorToIcMessageLog(payloadContext, rawReturn, resultMessage, messageObjectId);
        }

        public void PurgeIcMessageLog(int messageLogRetentionDays)
        {
            // Runs the IcMessageLogTruncate command with the retention days as @DeleteDays; unlike
            // the writers, this context is opened without NoAudit.
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext("InteliChartIcMessageLogger.PurgeMessageLog"))
            {
                var cmd = new DbObjectContextCommand("IcMessageLogTruncate");
                cmd.AddParameter("@DeleteDays", messageLogRetentionDays);
                objectContext.ExecuteNonQuery(cmd);
                objectContext.SaveChanges();
            }
        }
        /// <summary>
        /// Row shape for queries that return a single count(*) column named Count.
        /// </summary>
        public class CountResultDto
        {
            public int Count { get; set; }
        }

        public (string message, bool isErrorMessage) CreateErrorMessage(Stopwatch stopwatch,
            List<IcMessageLogResultsDto> resultsByMessageType)
        {
            // A null list yields an empty message and no error flag, while an empty list still
            // produces the duration and the "No successes. No errors. " text.
            if (resultsByMessageType == null)
                return (string.Empty, false);

            var errorCount = 0;
            var successCount = 0;
            var errorDetails = new List<string>();
            // Rows are split by SuccessfullyTransmitted, and only failed rows add a per-message
            // detail. Example: rows (A, true, 5), (A, false, 2), (B, false, 1) give 5 successes, 3
            // errors and details "A:(2), B:(1)".
            foreach (var resultByType in resultsByMessageType)
            {
                if (resultByType.SuccessfullyTransmitted)
                {
                    successCount += resultByType.Count;
                }
                else
                {
                    errorCount += resultByType.Count;
                    errorDetails.Add($"{resultByType.MessageName}:({resultByType.Count})");
                }
            }

            var errorMessage = new StringBuilder();
            // Hours and minutes are unpadded, so 1.25 seconds prints as "0:0:01.250".
            errorMessage.Append($"Duration: {stopwatch.Elapsed:h\\:m\\:ss\\.fff} ");
            errorMessage.Append(GetSuccessCount(successCount));
            AddErrorCount(errorCount, errorMessage);

            if (errorDetails.Any())
            {
                errorMessage.Append(string.Join(", ", errorDetails));
            }

            // The flag is true whenever any failed row was counted, so callers can choose how to
            // report the message.
            return (errorMessage.ToString(), errorCount > 0);
        }

        public List<IcMessageLogResultsDto> SelectIcMessageLogResultsByMessageType(DateTime sinceUtc)
        {
            // Returns one row per MessageName and SuccessfullyTransmitted pair for messages sent
            // at or after sinceUtc.
            var sql = MessageLogResultsQuery(sinceUtc);
            return SelectSingleResultSet<IcMessageLogResultsDto>(sql, GetNames());
        }

        private static string MessageLogResultsQuery(DateTime sinceUtc)
        {
            // The cutoff is inlined as an invariant-culture timestamp with milliseconds, so the
            // text does not depend on the server's culture. NOLOCK reads without waiting on locks,
            // and the ordering puts each message's failed count before its successful one.
            return $@"Select SuccessfullyTransmitted,
                             MessageName,
                             Count(*) as Count
                      From IcMessageLog WITH(NOLOCK)
                      where SentDateTime >= '{sinceUtc.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture)}'
                      Group BY SuccessfullyTransmitted,
                               MessageName
                      Order by MessageName,
                               SuccessfullyTransmitted";
        }

        /// <summary>
        /// Both count helpers choose singular or plural wording: 0 gives "No ...", 1 gives "1 ...",
        /// and any other number is printed with the plural.
        /// </summary>
        private static StringBuilder GetSuccessCount(int successCount)
        {
            var successMessage = new StringBuilder();
            switch (successCount)
            {
                case 0:
                    successMessage.Append("No successes. ");
                    break;
                case 1:
                    successMessage.Append("1 success. ");
                    break;
                default:
                    successMessage.Append($"{successCount} successes. ");
                    break;
            }

            return successMessage;
        }

        private static void AddErrorCount(int errorCount, StringBuilder errorMessage)
        {
            switch (errorCount)
            {
                case 0:
                    errorMessage.Append("No errors. ");
                    break;                              
                case 1:
                    errorMessage.Append("1 error. ");
                    break;
                default:
                    errorMessage.Append($"{errorCount} errors. ");
                    break;
            }
        }

        /// <summary>
        /// Query holder whose single BIT column maps to Status: 1 when the Authentication row with
        /// the latest non-null RepliedDateTime has HttpStatusCode 200; rows tied at that time are
        /// all returned.
        /// </summary>
        private class AuthenticationSuccessfulStatus
        {
            public bool Status { get; set; }

            public static string query()
            {
                return
                    $@"SELECT CAST(CASE WHEN HttpStatusCode = '200' THEN 1 ELSE 0 END AS BIT) AS Status
	FROM IcmessageLog
	WHERE messagename = 'Authentication'
		AND RepliedDateTime =
			(SELECT MAX(RepliedDateTime)
				FROM IcmessageLog
				WHERE messagename = 'Authentication'
					AND RepliedDateTime IS NOT NULL)";
            }
        }

        public bool? IsLastAuthenticationSuccessful(ObjectContext objectContext)
        {
            // Here the names come from the given context, not from the injected provider that
            // GetNames uses.
            var lastAuthenticationMessageList =
                SelectSingleResultSet<AuthenticationSuccessfulStatus>(AuthenticationSuccessfulStatus.query(),
                    SqlHelper.GetNames(objectContext));
            // Null means no Authentication row with a reply time exists, which callers can tell
            // apart from a failed last attempt; on ties only the first row is used.
            if (lastAuthenticationMessageList == null || lastAuthenticationMessageList.Count == 0)
            {
                return null;
            }

            return lastAuthenticationMessageList[0].Status;
        }

        public class SingleStringResultDto
        {
            public string MessageName { get; set; }
            public int Count { get; set; }
        }

        public List<(string, int)> GetDistinctListOfMessages()
        {
            // Groups the whole log by MessageName with no date filter and copies each row into a
            // (name, count) tuple.
            var resultDtos = SelectSingleResultSet<SingleStringResultDto>("select MessageName, count(*) as Count " +
                                                                          "from IcMessageLog WITH(NOLOCK) " +
                                                                          "group by MessageName", GetNames());
            var result = new List<(string, int)>(resultDtos.Count);
            foreach (var curr in resultDtos)
            {
                result.Add((curr.MessageName, curr.Count));
            }

            return result;
        }

        public int GetTotalCountOfMessages()
        {
            var resultDtos =
                SelectSingleResultSet<CountResultDto>("select count(*) as Count from IcMessageLog", GetNames());
            // Returns -1 when the query yields no row, so callers can tell a missing result from
            // an empty log, where count(*) gives 0.
            if (resultDtos == null || resultDtos.Count == 0)
            {
                return -1;
            }

            var resultDto = resultDtos[0];
            return resultDto.Count;
        }

        private void WriteReceivedUpdateProcessingErrorToIcMessageLog(PayloadContext responsePayloadContext, string rawReturn, string resultMessage, Guid messageObjectId)
        {
            // Example: a parent named "X" yields a child named "XError" whose diagnostic message
            // ends with the parent's IcMessageLogUid in upper case; the parent's RawReturn becomes
            // the child's RawSend.
            var diagnosticMessage = $"{resultMessage} Parent IcMessageLogUid: {responsePayloadContext.IcMessageLogUid.ToString().ToUpper()}";
            var messageName = $"{responsePayloadContext.MessageName}{"Error"}";
            var payloadContext = new PayloadContext(responsePayloadContext.MessageCategory, messageName)
            {
                SentDateTime = responsePayloadContext.SentDateTime,
                RepliedDateTime = responsePayloadContext.RepliedDateTime,
                RawSend = responsePayloadContext.RawReturn,
                RawReturn = rawReturn,
                DiagnosticMessage = diagnosticMessage,
                MessageObjectId = messageObjectId
            };

            // Goes through the PayloadContext overload, so the same trimming applies and
            // SendResult stays as the new context sets it.
            WriteTo_IcMessageLog(payloadContext);
        }

        private void LogSendResult(IcMessageLog entry)
        {
            // Successful rows are logged at debug level, and failures at error level with the
            // diagnostic message, HTTP status and raw return.
            if (entry.SuccessfullyTransmitted)
            {
                _logger.Instance().DebugFormat("SUCCESS: Payload {0} MessageObjectId: {1} IcMessageLogUid: {2}",
                    entry.MessageName, entry.MessageObjectId, entry.IcMessageLogUid);
            }
            else
            {
                _logger.Instance().ErrorFormat("FAILED: Payload {0} MessageObjectId: {1} IcMessageLogUid: {2} DiagnosticMessage: {3} HttpStatusCode: {4} RawReturn {5}",
                    entry.MessageName, entry.MessageObjectId, entry.IcMessageLogUid, entry.DiagnosticMessage, entry.HttpStatusCode, entry.RawReturn);
            }
        }

        public List<IcMessageLogDto> SelectIcMessageLog(IcMessageLogSelectionCriteria criteria)
        {
            // Turning the criteria into SQL is left to InteliChartMessageLogSqlGenerator; this
            // method only runs the query.
            var sqlSelect = InteliChartMessageLogSqlGenerator.GenerateSqlSelect(criteria);
            return SelectSingleResultSet<IcMessageLogDto>(sqlSelect, GetNames());
        }

        private (string, string) GetNames()
        {
            // Without a provider the pair is two empty strings; otherwise both names come from
            // SqlHelper.GetNames on the provider's DBContext.
            if (_dbContextProvider != null)
            {
                return SqlHelper.GetNames(_dbContextProvider.DBContext);
            }

            return (string.Empty, string.Empty);
        }

        public void WriteExceptionToIcMessageLog(string sendablePayload, Exception ex, string details, string category)
        {
            // Sent and replied times are set to the same local moment.
            DateTime now = DateTime.Now;

            string diagnosticMessage = " Exception processing payload " + sendablePayload;

            // Category defaults to "Exception", and the name is the payload name plus "Error"; the
            // caller's details become RawSend and the full exception with its stack becomes
            // RawReturn.
            var responsePayloadContext = new PayloadContext(category ?? "Exception", sendablePayload + "Error")
            {
                SentDateTime = now,
                RepliedDateTime = now,
                RawSend = details,
                RawReturn = FullExceptionAndStack(ex),
                DiagnosticMessage = diagnosticMessage
            };
            WriteTo_IcMessageLog(responsePayloadContext);
        }

        private string TruncateRawSend(string rawSend)
        {
            // Config is fetched on every call rather than cached here.
            var config = _messageLogPayloadConfig.GetConfigData();
            // When raw sends are excluded an empty string is stored; otherwise the text goes to
            // TruncateWithTrailingCharacters with the configured max and trailing lengths, and a
            // null result also becomes an empty string.
            if (!config.IncludeRawSend)
            {
                return "";
            }

            return rawSend.TruncateWithTrailingCharacters(config.RawSendMaxLength, config.RawSendTrailingMaxLength) ??
                   "";
        }

        private string TruncateRawReturn(string rawReturn)
        {
            // Same rule as TruncateRawSend, using the RawReturn switch and lengths.
            var config = _messageLogPayloadConfig.GetConfigData();
            if (!config.IncludeRawReturn)
            {
                return "";
            }

            return rawReturn.TruncateWithTrailingCharacters(config.RawReturnMaxLength,
                       config.RawReturnTrailingMaxLength) ??
                   "";
        }
    }
}
