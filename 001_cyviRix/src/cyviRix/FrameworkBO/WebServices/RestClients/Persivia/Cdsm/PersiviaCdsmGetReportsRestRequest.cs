/*
 * Fetches decision-support reports for one customer and session over HTTP. ExecuteAsync validates
 * the two IDs, then checks the endpoint configuration, then sends a GET that carries the IDs as
 * query parameters and uses Basic authorization. The shared error handler turns a non-success
 * status into a failure result. A successful body is deserialized into
 * PersiviaCdsmGetReportsResult and mapped to CdsmReports. Transport exceptions are logged to the
 * error report and rethrown, not returned as results.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Services.Cdsm.Models;
using cyviRix.FrameworkBO.Services.Cdsm.Persivia;
using cyviRix.FrameworkBO.Util.HttpUtil;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models;
using Neo.Core;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm
{
    public class PersiviaCdsmGetReportsRestRequest : IPersiviaCdsmRestRequest<PersiviaCdsmGetReportsRequest, CdsmReports>
    {
        private readonly IApStaticHttpClientFactory _staticHttpClientFactory;
        private readonly IPersiviaCdsmConfiguration _persiviaCdsmConfiguration;
        private readonly IPersiviaCdsmRestRequestErrorHandler<CdsmReports> _errorHandler;
        private readonly IAutoTypeMapper<PersiviaCdsmGetReportsResult, CdsmReports> _persiviaReportsMapper;

        public PersiviaCdsmGetReportsRestRequest(
            IPersiviaCdsmRestRequestErrorHandler<CdsmReports> errorHandler,
            IApStaticHttpClientFactory staticHttpClientFactory,
            IPersiviaCdsmConfiguration persiviaCdsmConfiguration,
            IAutoTypeMapper<PersiviaCdsmGetReportsResult, CdsmReports> persiviaReportsMapper)
        {
            _errorHandler = errorHandler;
            _staticHttpClientFactory = staticHttpClientFactory;
            _persiviaCdsmConfiguration = persiviaCdsmConfiguration;
            _persiviaReportsMapper = persiviaReportsMapper;
        }

        /// <summary>
        /// The early exits differ: a missing ID returns a success whose CdsmReports.Error holds the
        /// message, a configuration problem returns a failure, and an HTTP error status returns the
        /// failure the handler builds from the response.
        /// </summary>
        public async Task<CommandResult<CdsmReports>> ExecuteAsync(ObjectContext objectContext, PersiviaCdsmGetReportsRequest request)
        {
            var (requestIsValid, validationErrors) = ValidateRequest(request);
            if (!requestIsValid)
            {
                var validationError = new CdsmReports { Error = validationErrors };
                return CommandResult.Success<CdsmReports>(validationError);
            }

            var configurationResult = GetConfiguration(objectContext);
            // When ConvertIfFailure reports true, configError is returned and no request is sent.
            if(configurationResult.ConvertIfFailure(out CommandResult<CdsmReports> configError))
            {
                return configError;
            }

            var response = await RequestReportsAsync(objectContext, request, configurationResult.Result);
            if (!response.IsSuccessStatusCode)
            {
                // The action name labels the handler's message, for example one starting with
                // "GetReports Response StatusCode: 401".
                return await _errorHandler.RequestFailedAsync(response, "GetReports");
            }

            var results = await GetResultsOnSuccessAsync(response);
            return results;
        }

        private async Task<HttpResponseMessage> RequestReportsAsync(ObjectContext objectContext, PersiviaCdsmGetReportsRequest request, EndpointConfig config)
        {
            // Must run before CreateRequestMessage, which builds the message from config.Url after
            // the query has been appended to it.
            BuildRequestQuery(config, request);

            var httpRequest = CreateRequestMessage(HttpMethod.Get, config);
            var httpClient = _staticHttpClientFactory.GetHttpClient();

            // Exceptions are not turned into results: both handlers log to the error report and
            // rethrow, so the caller of ExecuteAsync sees them.
            try
            {
                var response = await httpClient.SendAsync(httpRequest);
                return response;
            }
            catch (AggregateException ex)
            {
                LogExceptionError(objectContext, config, ex);
                // Rethrows the inner exception while keeping its original stack trace, so callers
                // see the underlying failure instead of the wrapper.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw ex.InnerException;
            }
            catch (Exception e)
            {
                LogExceptionError(objectContext, config, e);
                throw;
            }
        }

        /// <summary>
        /// Checks the IDs in order and stops at the first blank one, so a request missing both
        /// reports only CustomerUUID. Null, empty and whitespace-only values all count as blank.
        /// </summary>
        private (bool requestIsValid, string validationErrors) ValidateRequest(PersiviaCdsmGetReportsRequest request)
        {
            if (string.IsNullOrWhiteSpace(request.CustomerUUID))
            {
                return (false, $" CustomerUUID is required");
            }

            if (string.IsNullOrWhiteSpace(request.SessionUUID))
            {
                return (false, $" SessionUUID is required");
            }

            return (true, string.Empty);
        }

        private void BuildRequestQuery(EndpointConfig config, PersiviaCdsmGetReportsRequest request)
        {
            // ParseQueryString on an empty string gives a collection whose ToString URL-encodes
            // names and values; for example, IDs a and b give customerUUID=a&sessionUUID=b.
            var query = System.Web.HttpUtility.ParseQueryString(string.Empty);
            query["customerUUID"] = request.CustomerUUID;
            query["sessionUUID"] = request.SessionUUID;
            
            // Overwrites Url on the config object itself, so a Url of /reports becomes
            // /reports?customerUUID=a&sessionUUID=b.
            config.Url = $"{config.Url}?{query}";
        }

        private async Task<CommandResult<CdsmReports>> GetResultsOnSuccessAsync(HttpResponseMessage response)
        {
            var responseString = await response.Content.ReadAsStringAsync();

            try
            {
                // A JSON null body deserializes to null and falls through to the failure below,
                // the same as malformed JSON.
                var responseResult = JsonConvert.DeserializeObject<PersiviaCdsmGetReportsResult>(responseString);
                if (responseResult != null)
                {
                    var dto = _persiviaReportsMapper.Map(responseResult);
                    return CommandResult.Success<CdsmReports>(dto);
                }
            }
            catch (Exception e) when (
                e is ArgumentException ||
                e is JsonException)
            {
                // Only argument and JSON errors are caught and logged; any other exception escapes
                // to the caller.
                _errorHandler.LogError("GetReports Response DeserializeObject Error", e);
            }

            // The raw body is included so the failure shows what the service returned.
            var errorMsg = "GetReports Unable to Process Response => " + responseString;
            return CommandResult.Failure<CdsmReports>(errorMsg);
        }

        private CommandResult<EndpointConfig> GetConfiguration(ObjectContext objectContext)
        {
            // Both checks treat null, empty and whitespace as not configured, and credentials are
            // checked before the URL.
            var config = _persiviaCdsmConfiguration.GetReportsRequestConfiguration(objectContext);
            
            if (string.IsNullOrWhiteSpace(config.Credentials))
            {
                const string msg = "Unable to Download Reports - Credentials are not configured.";
                return CommandResult.Failure<EndpointConfig>(msg);
            }

            if (string.IsNullOrWhiteSpace(config.Url))
            {
                const string msg = "Unable to Download Reports - Request URL is not configured.";
                return CommandResult.Failure<EndpointConfig>(msg);
            }

            return config;
        }

        private HttpRequestMessage CreateRequestMessage(HttpMethod httpMethod, EndpointConfig config)
        {
            var httpClientReq = new HttpRequestMessage(httpMethod, config.Url);
            httpClientReq.Headers.Add("Accept", "application/json");

            // The configured credentials string is ASCII-encoded and then Base64-encoded as it
            // stands for the Basic scheme, so any non-ASCII character becomes '?' before encoding.
            var encodedCredentials = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(config.Credentials));
            httpClientReq.Headers.Authorization =
                new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", encodedCredentials);
            return httpClientReq;
        }

        /// <summary>
        /// Combines the URL and exception into one message and passes it to AddToErrorReport, which
        /// logs it and hands it to ErrorReport with this stack trace.
        /// </summary>
        private void LogExceptionError(ObjectContext objectContext, EndpointConfig config, Exception ex)
        {
            var errorMessage = _errorHandler
                .FormatErrorMessageFromException("[AUC CDSM] Failed to Download Reports",
                    config.Url, ex);
            _errorHandler.AddToErrorReport(objectContext, ex, new System.Diagnostics.StackTrace(true), errorMessage);
        }
    }
}
