/*
 * Turns failed decision-support calls into log entries, error reports and failure results for a
 * result type T. RequestFailedAsync reads the error body, normalizes it into a PersiviaStatus with
 * gaps filled from the HTTP response, and builds a multi-line message from it. The exception path
 * formats a message with the URL, logs it, and records it through ErrorReport against the database
 * that the object context names.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Services.Cdsm;
using cyviRix.FrameworkBO.Util;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models;
using Neo.Core;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm
{
    public class PersiviaCdsmRestRequestErrorHandler<T> : IPersiviaCdsmRestRequestErrorHandler<T>
    {
        private readonly ICdsmLogger _logger;

        public PersiviaCdsmRestRequestErrorHandler(ICdsmLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// A blank URL prints as NULL URL. The result is the local message, then a URL line, then
        /// an ERROR line with the exception message, then the full exception text.
        /// </summary>
        public string FormatErrorMessageFromException(string localMessage, string url, Exception ex)
        {
            var result = localMessage + Environment.NewLine + "URL: " + (string.IsNullOrWhiteSpace(url) ? "NULL URL" : url);

            if (!string.IsNullOrEmpty(ex.Message))
            {
                result = result + Environment.NewLine + "ERROR: " + ex.Message;
            }

            result = result + Environment.NewLine + ex?.ToString();
            return result;
        }


        /// <summary>
        /// Uses the logger overload that takes an exception only when one is given.
        /// </summary>
        public void LogError(string error, Exception ex = null)
        {
            if(ex != null)
            {
                _logger.Instance().Error(error, ex);
            }
            else
            {
                _logger.Instance().Error(error);
            }
        }

        public void AddToErrorReport(ObjectContext oc, Exception ex, StackTrace stackTrace, string notes = "Communication Error")
        {
            LogError(notes, ex);
            // The object context's data store must be an ISqlDataStore; its server and database
            // name a new DBContext for the report.
            var dbContext = new DBContext(((ISqlDataStore)oc.DbDataStore).DatabaseServer, ((ISqlDataStore)oc.DbDataStore).Database);
            ErrorReport.ReportException(dbContext, ex, stackTrace, notes, null, "");
        }

        public async Task<CommandResult<T>> RequestFailedAsync(HttpResponseMessage response, string action)
        {
            var normalizedStatus = await NormalizeErrorResponse(response);
            var msg = CreateResponseErrorMessage(action, normalizedStatus);
            // The normalized status code is passed along with the message, so it reflects the
            // body's status field when one is present and the HTTP code otherwise.
            return CommandResult.Failure<T>(msg, normalizedStatus.Status);
        }

        private async Task<PersiviaStatus> NormalizeErrorResponse(HttpResponseMessage response)
        {
            var responseString = await response.Content.ReadAsStringAsync();
            // Empty or whitespace-only bodies skip parsing. A non-JSON body, such as an HTML error
            // page, fails to parse and is kept whole as Message instead.
            if (!string.IsNullOrWhiteSpace(responseString))
            {
                try
                {
                    var status = JsonConvert.DeserializeObject<PersiviaStatus>(responseString);
                    if (status != null)
                    {
                        return AddMissingFieldsToStatus(response, status);
                    }
                }
                catch (Exception e) when (
                    e is ArgumentException ||
                    e is JsonException)
                {
                    //Do Nothing - Not JSON
                }
            }

            return AddMissingFieldsToStatus(response, new PersiviaStatus { Message = responseString });
        }

        private PersiviaStatus AddMissingFieldsToStatus(HttpResponseMessage response, PersiviaStatus status)
        {
            // Zero means the key was absent from the body, because zero is the numeric default.
            // For example, a 503 with a plain-text body ends with Status 503 and Error set to the
            // response's reason phrase.
            if (status.Timestamp == 0)
            {
                status.Timestamp = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds();
            }

            if (status.Status == 0)
            {
                status.Status = (int)response.StatusCode;
            }

            if (string.IsNullOrWhiteSpace(status.Error))
            {
                status.Error = response.ReasonPhrase;
            }

            return status;
        }

        private string CreateResponseErrorMessage(string action, PersiviaStatus normalizedStatus)
        {
            // For example, GetReports, 401 and Unauthorized give "GetReports Response StatusCode:
            // 401", then "Reason: Unauthorized", then a timestamp line. After that come the
            // Message, ErrorMsg, Exception and Path lines, each only when it is not blank.
            var strBuilder = new StringBuilder(action +
                                               $" Response StatusCode: {normalizedStatus.Status}" +
                                               Environment.NewLine + "Reason: " + normalizedStatus.Error);

            strBuilder.Append(AddNewLineWithTimestamp(normalizedStatus.Timestamp));

            if (!string.IsNullOrWhiteSpace(normalizedStatus.Message))
            {
                strBuilder.Append(Environment.NewLine + "Message: " + normalizedStatus.Message);
            }

            if (!string.IsNullOrWhiteSpace(normalizedStatus.ErrorMsg))
            {
                strBuilder.Append(Environment.NewLine + "ErrorMsg: " + normalizedStatus.ErrorMsg);
            }

            if (!string.IsNullOrWhiteSpace(normalizedStatus.Exception))
            {
                strBuilder.Append(Environment.NewLine + "Exception: " + normalizedStatus.Exception);
            }

            if (!string.IsNullOrWhiteSpace(normalizedStatus.Path))
            {
                strBuilder.Append(Environment.NewLine + "Path: " + normalizedStatus.Path);
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Timestamps are Unix milliseconds. A non-positive value, or one outside DateTimeOffset's
        /// range (which makes FromUnixTimeMilliseconds throw), is replaced by the current UTC time.
        /// </summary>
        private string AddNewLineWithTimestamp(long timestamp)
        {
            if (timestamp > 0)
            {
                try
                {
                    var dateTimeOffset = DateTimeOffset.FromUnixTimeMilliseconds(timestamp);
                    return Environment.NewLine + "Timestamp: " + dateTimeOffset;
                }
                catch (Exception) { }
            }

            DateTimeOffset dt = DateTime.Now.ToUniversalTime();
            return Environment.NewLine + "Timestamp: " + dt;
        }
    }
}
