/*
 * Downloads lab codes from a configured endpoint with an HTTP GET using Basic authentication, and
 * maps the JSON reply to CdsmProcedures. ExecuteAsync checks the configuration first and returns a
 * failed result before any network call if the credentials or the URL are blank. It then sends the
 * request. A success status goes to deserialization and mapping, and any other status is handed to
 * the injected error handler. Exceptions thrown while sending are written to the error report and
 * then rethrown, so they reach the caller rather than becoming a failed result.
 */
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Services.Cdsm;
using cyviRix.FrameworkBO.Services.Cdsm.Models;
using cyviRix.FrameworkBO.Services.Cdsm.Persivia;
using cyviRix.FrameworkBO.Util.HttpUtil;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models;
using Neo.Core;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm;

/// <summary>
/// Uses a primary constructor; each dependency is copied into a readonly field below.
/// </summary>
public class PersiviaCdsmGetLabCodesRestRequest(IPersiviaCdsmRestRequestErrorHandler<CdsmProcedures> errorHandler, IApStaticHttpClientFactory staticHttpClientFactory, IPersiviaCdsmConfiguration persiviaCdsmConfiguration, IAutoTypeMapper<PersiviaCdsmGetLabCodesResult, CdsmProcedures> persiviaLabCodesMapper) : IPersiviaCdsmRestRequest<PersiviaCdsmGetLabsRequest, CdsmProcedures> {
	private readonly IApStaticHttpClientFactory _staticHttpClientFactory = staticHttpClientFactory;
	private readonly IPersiviaCdsmConfiguration _persiviaCdsmConfiguration = persiviaCdsmConfiguration;
	private readonly IPersiviaCdsmRestRequestErrorHandler<CdsmProcedures> _errorHandler = errorHandler;
	private readonly IAutoTypeMapper<PersiviaCdsmGetLabCodesResult, CdsmProcedures> _persiviaLabCodesMapper = persiviaLabCodesMapper;

	/// <summary>
	/// Data flows configuration → request → response → mapping; each step is reached only if the
	/// one before it succeeded.
	/// </summary>
	public async Task<CommandResult<CdsmProcedures>> ExecuteAsync(ObjectContext objectContext, PersiviaCdsmGetLabsRequest request) {
		var configurationResult = GetConfiguration(objectContext);
		// ConvertIfFailure turns a failed EndpointConfig result into a failed CdsmProcedures
		// result so the message is passed back unchanged.
		if (configurationResult.ConvertIfFailure(out var failedResult)) {
			return failedResult;
		}

		var response = await RequestLabCodesAsync(objectContext, configurationResult.Result);
		return response.IsSuccessStatusCode
			? await GetResultsOnSuccessAsync(response)
			: await _errorHandler.RequestFailedAsync(response, "GetLabCodes");
	}

	/// <summary>
	/// Returns the raw response whatever its status code; ExecuteAsync is the one that checks
	/// IsSuccessStatusCode.
	/// </summary>
	private async Task<HttpResponseMessage> RequestLabCodesAsync(ObjectContext objectContext, EndpointConfig config) {
		var httpRequestMessage = CreateRequestMessage(HttpMethod.Get, config);
		var httpClient = _staticHttpClientFactory.GetHttpClient();

		try {
			return await httpClient.SendAsync(httpRequestMessage);
		} catch (AggregateException ex) {
			LogExceptionError(objectContext, config, ex);
			ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
			throw ex.InnerException;
		} catch (Exception ex) {
			LogExceptionError(objectContext, config, ex);
			throw;
		}
	}

	/// <summary>
	/// Reads the whole body as a string first so that the same text can be put into the failure
	/// message if parsing fails.
	/// </summary>
	private async Task<CommandResult<CdsmProcedures>> GetResultsOnSuccessAsync(HttpResponseMessage response) {
		var content = await response.Content.ReadAsStringAsync();
		try {
			var result = JsonConvert.DeserializeObject<PersiviaCdsmGetLabCodesResult>(content);
			// A body of JSON null deserializes to null and falls through to the failure path
			// instead of reaching the mapper.
			if (result != null) {
				var cdsmProcedures = _persiviaLabCodesMapper.Map(result);
				return CommandResult.Success(cdsmProcedures);
			}
		} catch (Exception ex) when (ex is ArgumentException or JsonException) {
			_errorHandler.LogError("GetLabs Response DeserializeObject Error", ex);
		}
		// The raw response body is embedded in the failure message, so the caller sees exactly
		// what could not be processed.
		var message = $"GetLabs Unable to Process Response => {content}";
		return CommandResult.Failure<CdsmProcedures>(message);
	}

	private CommandResult<EndpointConfig> GetConfiguration(ObjectContext objectContext) {
		var config = _persiviaCdsmConfiguration.LabCodeRequestConfiguration(objectContext);
		// Credentials are checked before the URL, so when both are blank only the credentials
		// message is returned.
		if (string.IsNullOrWhiteSpace(config.Credentials)) {
			var message = $"Unable to Download LabCodes - Credentials are not configured.";
			return CommandResult.Failure<EndpointConfig>(message);
		}

		if (string.IsNullOrWhiteSpace(config.Url)) {
			var message = $"Unable to Download LabCodes - Request URL is not configured.";
			return CommandResult.Failure<EndpointConfig>(message);
		}
		// Relies on an implicit conversion from EndpointConfig to a successful CommandResult.
		return config;
	}

	private HttpRequestMessage CreateRequestMessage(HttpMethod httpMethod, EndpointConfig config) {
		var message = new HttpRequestMessage(httpMethod, config.Url);
		message.Headers.Add("Accept", "application/json");
		// The credentials string is ASCII-encoded and then Base64-encoded as it stands; for
		// example "user:pass" becomes "dXNlcjpwYXNz". Encoding.ASCII replaces non-ASCII characters
		// with '?'.
		var encodedCredentials = Convert.ToBase64String(Encoding.ASCII.GetBytes(config.Credentials));
		message.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", encodedCredentials);

		return message;
	}

	private void LogExceptionError(ObjectContext objectContext, EndpointConfig config, Exception ex) {
		var formattedErrorMessage = _errorHandler.FormatErrorMessageFromException("[AUC CDSM] Failed to Download LabCodes", config.Url, ex);
		// Captures the call stack at the point of logging, with file information, which is
		// separate from the exception's own stack trace.
		var stackTrace = new StackTrace(true);
		_errorHandler.AddToErrorReport(objectContext, ex, stackTrace, formattedErrorMessage);
	}
}
