/*
 * Asks the portal service, on demand, whether a person has an active portal account at this
 * practice and turns the answer into an IcAuthenticationResult. SendOnDemand builds a request from
 * the configured vendor practice id and the person id, then sends it with the base class's
 * SendPayloadOnDemand. It then reads the SendResult left on the context. A successful send is
 * passed to ProcessSendSuccess, which parses the reply, and anything else goes to
 * ProcessSendError, which maps the failure kind to a fixed message. The string-based CreatePayload
 * and Send overrides end in NotImplementedException, so only the typed on-demand path can be used.
 */
namespace FrameworkBO.Server.InteliChart.Payloads {
using System;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Newtonsoft.Json;

//Certification - When a user contacts the Practice regarding portal access, the Practice shall verify that the user is/was 
//assigned to receive communications from the Practice and is an active registered portal account.

public class CheckPersonPracticeAccount : IcRequestProcessorBase, ICheckPersonPracticeAccount {
	private readonly IVendorPracticeIdService _vendorPracticeIdService;
	public CheckPersonPracticeAccount(IInteliChartWebClient inteliChartWebClient, IVendorPracticeIdService vendorPracticeIdService, 
		IInteliChartLogger logger, IIcReviewDateService reviewDateService) : base(inteliChartWebClient, logger, reviewDateService) {
		_vendorPracticeIdService = vendorPracticeIdService;
		}

	/// <summary>
	/// The person id travels to the service as its string form. MessageObjectId keeps the original
	/// id so the context can be traced back to the person.
	/// </summary>
	public PayloadContext CreatePayload(IcProcessorDto icProcessorDto, IcAuthenticationPatientRequest request) {
		var payload = new CheckPersonPracticeAccountRequest {
			VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
			VendorPersonId = request.PersonId.ToString()
			};

		var payloadContext = new PayloadContext(icProcessorDto) {
			MessageObjectId = request.PersonId,
			DiagnosticMessage = CreateDiagnosticMessage(request),
			Payload = payload
			};
		return payloadContext;
		}

	public (PayloadContext payloadContext, IcAuthenticationResult result) SendOnDemand(IcProcessorDto icProcessorDto, IcAuthenticationPatientRequest request) {
		var payloadContext = CreatePayload(icProcessorDto, request);
		if (payloadContext == null) {
			return (null, null);
			}
		SendPayloadOnDemand(payloadContext);
		// Success routes to reply parsing. Every other SendResult, including values not named in
		// ProcessSendError, gets a failure result.
		var result = payloadContext.SendResult == SendResponseResultType.Success ? ProcessSendSuccess(payloadContext) : ProcessSendError(payloadContext);

		return (payloadContext, result);
		}

	/// <summary>
	/// This forwards to the parameterless overload, which throws, so callers must use the typed
	/// overload instead.
	/// </summary>
	public override PayloadContext CreatePayload(IcProcessorDto icProcessorDto, string parameters) {
		return CreatePayload(icProcessorDto);
		}

	public override PayloadContext CreatePayload(IcProcessorDto icProcessorDto) {
		throw new NotImplementedException("CreatePayload");
		}

	public override PayloadContext Send(IcProcessorDto icProcessorDto, string parameters, bool updateTransactedRow = false) {
		throw new NotImplementedException("Send");
		}

	/// <summary>
	/// The person counts as authenticated only when Success and HasActiveAccount are both true. For
	/// example, Success true with HasActiveAccount false is logged and returns IsAuthenticated
	/// false with the service's error text as ErrorDetails.
	/// </summary>
	private IcAuthenticationResult ProcessSendSuccess(PayloadContext payloadContext) {
		try {
			var response = ConvertToDto<CheckPersonPracticeAccountResponse>(payloadContext.RawReturn);
			if (response.Success && response.HasActiveAccount) {
				return new IcAuthenticationResult {
					IsAuthenticated = response.HasActiveAccount,
					};
				}

			Logger.Instance().ErrorFormat("{0} Failed {1} HasActiveAccount: {2} {3}", InstanceId, payloadContext.DiagnosticMessage, response.HasActiveAccount, response.ErrorMessage);

			return new IcAuthenticationResult {
				IsAuthenticated = response.HasActiveAccount,
				ErrorMessage = "Patient does not have an active portal account.",
				ErrorDetails = response.ErrorMessage
				};
			}
		catch (Exception ex) when (ex is JsonException || ex is ArgumentException) {
			Logger.Instance().Error(InstanceId + " CheckPersonPracticeAccountResponse Error", ex);
			return new IcAuthenticationResult {
				IsAuthenticated = false,
				ErrorMessage = "Patient does not have an active portal account.",
				ErrorDetails = "Exception: " + ex.Message
				};
			}
		}

	/// <summary>
	/// Only TryAgainLater is logged, and it sets the TryAgainLater flag. Failure, NotAuthorized and
	/// unknown results return at once without a log, carrying the raw reply as details.
	/// </summary>
	private IcAuthenticationResult ProcessSendError(PayloadContext payloadContext) {
		IcAuthenticationResult result;
		switch (payloadContext.SendResult) {
			case SendResponseResultType.TryAgainLater:
				result = new IcAuthenticationResult {
					IsAuthenticated = false,
					TryAgainLater = true,
					ErrorMessage = "Portal not available, try again later.",
					};
				break;
			case SendResponseResultType.Failure:
			case SendResponseResultType.NotAuthorized:
			default:
				return new IcAuthenticationResult {
					IsAuthenticated = false,
					ErrorMessage = "Unable to validate that portal patient is active.",
					ErrorDetails = payloadContext.RawReturn
					};
			}

		Logger.Instance().ErrorFormat("{0} Failed {1} TryAgainLater: {2} ErrorMessage: {3}", InstanceId, payloadContext.DiagnosticMessage, result.TryAgainLater, result.ErrorMessage);

		return result;
		}

	private string CreateDiagnosticMessage(IcAuthenticationPatientRequest request) {
		return string.Format("{0} Request for PersonId {1}", InstanceId, request.PersonId);
		}
	}
}
