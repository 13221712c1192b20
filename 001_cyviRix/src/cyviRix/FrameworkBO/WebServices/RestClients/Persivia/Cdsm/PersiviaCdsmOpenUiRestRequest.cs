/*
 * Requests a session token for opening a UI by posting the caller's request as JSON with Basic
 * authentication to a configured endpoint. ExecuteAsync first rewrites the request's gender into a
 * single letter and then validates the request. A validation failure is returned as a successful
 * CommandResult whose response carries the error text and the two IDs, with no network call made.
 * After that it checks the endpoint configuration, sends the POST, and on a success status joins
 * the returned token with a URL read from a second configuration (AucConfiguration). Non-success
 * statuses go to the error handler, and exceptions thrown while sending are logged and rethrown.
 */
using Ardalis.GuardClauses;
using AppService.Frameworks.Validation;
using FluentValidation;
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
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm;

public class PersiviaCdsmOpenUiRestRequest : IPersiviaCdsmRestRequest<PersiviaCdsmOpenUiRequest, CdsmOpenUiResponse> {
	private readonly IApStaticHttpClientFactory _staticHttpClientFactory;
	private readonly IPersiviaCdsmConfiguration _persiviaCdsmConfiguration;
	private readonly IPersiviaCdsmRestRequestErrorHandler<CdsmOpenUiResponse> _errorHandler;
	private readonly IValidator<PersiviaCdsmOpenUiRequest> _persiviaCdsmOpenUiRequestValidator;
	private readonly ICdsmLogger _logger;

	public PersiviaCdsmOpenUiRestRequest(
		IPersiviaCdsmRestRequestErrorHandler<CdsmOpenUiResponse> errorHandler,
		IApStaticHttpClientFactory staticHttpClientFactory,
		IPersiviaCdsmConfiguration persiviaCdsmConfiguration,
		IValidator<PersiviaCdsmOpenUiRequest> persiviaCdsmOpenUiRequestValidator,
		ICdsmLogger logger) {

		_errorHandler = errorHandler;
		_staticHttpClientFactory = staticHttpClientFactory;
		_persiviaCdsmConfiguration = persiviaCdsmConfiguration;
		_persiviaCdsmOpenUiRequestValidator = persiviaCdsmOpenUiRequestValidator;
		_logger = logger;
	}

	public async Task<CommandResult<CdsmOpenUiResponse>> ExecuteAsync(ObjectContext objectContext, PersiviaCdsmOpenUiRequest request) {
		// Throws on a null request before NormalizeRequestData tries to change it.
		Guard.Against.Null(request, nameof(request));
		// Changes the caller's object in place before validation, so the validator and the
		// serialized body both see the normalized gender.
		NormalizeRequestData(request);
		var (isValid, validationErrors) = ValidateRequest(request);
		if (!isValid) {
			var cdsmOpenUiResponse = CreateResponse(request);
			cdsmOpenUiResponse.Error = validationErrors;
			// Validation problems are reported through the response's Error field, not as a failed
			// result, so callers must inspect Error even when the result succeeds.
			return CommandResult.Success(cdsmOpenUiResponse);
		}
		var configurationResult = GetConfiguration(objectContext);
		if (configurationResult.ConvertIfFailure(out var failedResult)) {
			return failedResult;
		}

		// The request object, already normalized, becomes the POST body in RequestOpenUiAsync.
		var response = await RequestOpenUiAsync(objectContext, request, configurationResult.Result);
		return response.IsSuccessStatusCode
			? await GetResultsOnSuccessAsync(objectContext, request, response)
			: await _errorHandler.RequestFailedAsync(response, "Open UI");
	}

	private async Task<HttpResponseMessage> RequestOpenUiAsync(ObjectContext objectContext, PersiviaCdsmOpenUiRequest request, EndpointConfig config) {
		var httpRequestMessage = CreateRequestMessage(HttpMethod.Post, config);
		// The JSON body is attached before sending; the headers and authorization come from
		// CreateRequestMessage.
		httpRequestMessage.Content = BuildRequestContent(request);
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

	private async Task<CommandResult<CdsmOpenUiResponse>> GetResultsOnSuccessAsync(ObjectContext objectContext, PersiviaCdsmOpenUiRequest request, HttpResponseMessage response) {
		var content = await response.Content.ReadAsStringAsync();
		try {
			var result = JsonConvert.DeserializeObject<PersiviaCdsmOpenUiResult>(content);
			// A body of JSON null gives a null result and falls through to the failure message
			// that contains the raw body.
			if (result != null) {
				return CreateOpenUiResponse(objectContext, request, result);
			}
		} catch (Exception ex) when (ex is ArgumentException or JsonException) {
			_errorHandler.LogError("OpenUi Response DeserializeObject Error", ex);
		}
		var message = $"OpenUi Unable to Process Response => {content}";
		return CommandResult.Failure<CdsmOpenUiResponse>(message);
	}

	private CommandResult<CdsmOpenUiResponse> CreateOpenUiResponse(ObjectContext objectContext, PersiviaCdsmOpenUiRequest request, PersiviaCdsmOpenUiResult result) {
		// Reads AucConfiguration, not the AucRequestConfiguration used for the POST, so the URL
		// returned to the caller can differ from the one that issued the token.
		var config = _persiviaCdsmConfiguration.AucConfiguration(objectContext);
		var cdsmOpenUiResponse = new CdsmOpenUiResponse {
			CustomerUUId = request.CustomerUuId,
			SessionUUId = request.SessionUuId,
			Token = result.Token,
			Url = config.Url
		};
		// Logs both IDs and the URL but leaves the token out of the log.
		_logger.Instance().Info($"OpenUI Response CustomerUUid {request.CustomerUuId} SessionUUId {request.SessionUuId} URL {config.Url}");
		return CommandResult.Success(cdsmOpenUiResponse);
	}

	private CommandResult<EndpointConfig> GetConfiguration(ObjectContext objectContext) {
		var config = _persiviaCdsmConfiguration.AucRequestConfiguration(objectContext);
		// Credentials are checked before the URL, so when both are blank only the credentials
		// message appears.
		if (string.IsNullOrWhiteSpace(config.Credentials)) {
			var message = $"[AUC CDSM] Failed to Open UI - Credentials are not configured.";
			return CommandResult.Failure<EndpointConfig>(message);
		}

		if (string.IsNullOrWhiteSpace(config.Url)) {
			var message = $"[AUC CDSM] Failed to Open UI - Request URL is not configured.";
			return CommandResult.Failure<EndpointConfig>(message);
		}
		return config;
	}

	private HttpRequestMessage CreateRequestMessage(HttpMethod httpMethod, EndpointConfig config) {
		var message = new HttpRequestMessage(httpMethod, config.Url);
		message.Headers.Add("Accept", "application/json");
		message.Headers.Add("ContentType", "application/x-www-form-urlencoded");
		// ASCII then Base64 encoding of the configured credentials string; non-ASCII characters
		// become '?' before encoding.
		var encodedCredentials = Convert.ToBase64String(Encoding.ASCII.GetBytes(config.Credentials));
		message.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", encodedCredentials);

		return message;
	}

	private HttpContent BuildRequestContent(PersiviaCdsmOpenUiRequest request) {
		// Serializes every public member of the request with Json.NET defaults, so its member
		// names decide the JSON field names.
		var json = JsonConvert.SerializeObject(request);
		return new StringContent(json, Encoding.UTF8, "application/json");
	}

	private void NormalizeRequestData(PersiviaCdsmOpenUiRequest request) {
		request.PatientGender = NormalizeGender(request.PatientGender);
	}

	/// <summary>
	/// Maps any gender text to "M", "F", "O" or empty. For example, blank gives empty, "male" and
	/// "Man" give "M", "female" gives "F", and "unknown" gives "O".
	/// </summary>
	private string NormalizeGender(string gender) {
		if (string.IsNullOrWhiteSpace(gender)) {
			return string.Empty;
		}

		// Anchored only at the start and case-insensitive, so any value beginning with m matches;
		// this test runs before the F test.
		if (Regex.IsMatch(gender, "^M(ale)?", RegexOptions.IgnoreCase)) {
			return "M";
		}
		if (Regex.IsMatch(gender, "^F(emale)?", RegexOptions.IgnoreCase)) {
			return "F";
		}

		return "O";
	}

	private (bool isValid, string errors) ValidateRequest(PersiviaCdsmOpenUiRequest request) {
		Guard.Against.Null(request, nameof(request));
		var result = _persiviaCdsmOpenUiRequestValidator.Validate(request);
		if (!result.IsValid) {
			// Joins the string form of each validation failure with ", " after a fixed prefix.
			var errorMessages = $"Unable to Open UI {string.Join(", ", result.Errors)}";
			return (false, errorMessages);
		}
		return (true, string.Empty);
	}

	/// <summary>
	/// Builds a response carrying only the two IDs, leaving Token and Url unset, for the
	/// validation-failure path.
	/// </summary>
	private CdsmOpenUiResponse CreateResponse(PersiviaCdsmOpenUiRequest request) {
		var response = new CdsmOpenUiResponse {
			CustomerUUId = request.CustomerUuId,
			SessionUUId = request.SessionUuId
		};
		return response;
	}

	private void LogExceptionError(ObjectContext objectContext, EndpointConfig config, Exception ex) {
		var formattedErrorMessage = _errorHandler.FormatErrorMessageFromException("[AUC CDSM] Failed to Open UI", config.Url, ex);
		// Captures the call stack at the point of logging, with file information, which is
		// separate from the exception's own stack trace.
		var stackTrace = new StackTrace(true);
		_errorHandler.AddToErrorReport(objectContext, ex, stackTrace, formattedErrorMessage);
	}
}
