using System;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;

using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Payloads
{
	/// <summary>
	/// Checks on demand whether a portal user is active. Only the request-based CreatePayload and
	/// SendOnDemand are usable; the string-based base entry points throw.
	/// </summary>
	public class CheckUserAccount : IcRequestProcessorBase, ICheckUserAccount
	{
		public CheckUserAccount(IInteliChartWebClient inteliChartWebClient,
			IInteliChartLogger logger,
			IIcReviewDateService reviewDateService)
			: base(inteliChartWebClient, logger, reviewDateService)
		{
		}

		/// <summary>
		/// Create a payload by:
		///   Executing a Sql query
		///   Execute a GetQuery
		///   Create a DTO
		/// </summary>
		public PayloadContext CreatePayload(IcProcessorDto icProcessorDto, IcAuthenticationUserRequest request)
		{
			// The portal identifies the user by the practice's own user id, sent as a string.
			CheckUserAccountRequest checkUserAccountRequest = new ()
			{
				VendorUserId = request.UserId.ToString(),
			};

			// MessageObjectId carries the user id so that log entries and IcTransacted records can
			// be tied back to the request.
			return new PayloadContext(icProcessorDto)
			{
				MessageObjectId = request.UserId,
				DiagnosticMessage = CreateDiagnosticMessage(request),
				Payload = checkUserAccountRequest
			};
		}

		/// <summary>
		/// Send the message on demand
		/// - Create a payload
		/// - Send the message
		/// - Process the results
		/// </summary>
		public (PayloadContext, IcAuthenticationResult) SendOnDemand(IcProcessorDto icProcessorDto, IcAuthenticationUserRequest request)
		{
			PayloadContext payloadContext = CreatePayload(icProcessorDto, request);
			// CreatePayload never returns null here, so this is only a guard for overrides.
			// Callers must accept a (null, null) tuple.
			if (payloadContext == null)
			{
				return (null, null);
			}

			// The false argument is passed straight to the base send, with no transacted-row
			// meaning added here.
			SendPayloadOnDemand(payloadContext, false);

			// Only a Success send parses the portal response. Every other result maps to an error
			// result without reading the body as JSON.
			IcAuthenticationResult response = payloadContext.SendResult == SendResponseResultType.Success
				? ProcessSendSuccess(payloadContext)
				: ProcessSendError(payloadContext);

			return (payloadContext, response);
		}

		/// <summary>
		/// IcDelegateBase.CreatePayload...The standard workflow for payloads uses a parameter string.
		/// This interface is not used since SendOnDemand calls CreatePayload(icProcessorDto, request)
		/// Override the interface to detect internal misuse.
		/// </summary>
		public override PayloadContext CreatePayload(IcProcessorDto icProcessorDto, string parameters)
		{
			// Falls through to the parameterless overload, so any call through the string workflow
			// throws as well.
			return CreatePayload(icProcessorDto);
		}

		/// <summary>
		/// IcDelegateBase.CreatePayload...The standard workflow for payloads uses a parameter string.
		/// This interface is not used since SendOnDemand calls CreatePayload(icProcessorDto, request)
		/// Override the interface to detect internal misuse.
		/// </summary>
		public override PayloadContext CreatePayload(IcProcessorDto icProcessorDto)
		{
			throw new NotImplementedException("CreatePayload");
		}

		/// <summary>
		/// IcDelegateBase.CreatePayload...The standard workflow for payloads uses a parameter string.
		/// This interface is not used since SendOnDemand calls CreatePayload(icProcessorDto, request)
		/// Override the interface to detect internal misuse.
		/// </summary>
		public override PayloadContext Send(IcProcessorDto icProcessorDto, string parameters, bool updateTransactedRow = false)
		{
			throw new NotImplementedException("Send");
		}

		/// <summary>
		/// Authenticates only when the portal reports both Success and IsActive. Any other response
		/// gives a not-active result that carries the portal's error text.
		/// </summary>
		private IcAuthenticationResult ProcessSendSuccess(PayloadContext payloadContext)
		{
			try
			{
				CheckUserAccountResponse response = ConvertToDto<CheckUserAccountResponse>(payloadContext.RawReturn);
				if (response.Success && response.IsActive)
				{
					return new IcAuthenticationResult()
					{
						IsAuthenticated = response.IsActive
					};
				}

				// A reachable portal that reports the user inactive, or reports a failure, is
				// logged as an error and is not treated as an exception.
				Logger.Instance().ErrorFormat("{0} Failed {1} IsActive: {2} {3}"
					, InstanceId
					, payloadContext.DiagnosticMessage
					, response.IsActive
					, response.ErrorMessage);

				return new IcAuthenticationResult()
				{
					IsAuthenticated = response.IsActive,
					ErrorMessage = "Portal User is not Active.",
					ErrorDetails = response.ErrorMessage
				};
			}
			catch (Exception ex)
				when (ex is ArgumentException || ex is JsonException)
			{
				Logger.Instance().Error(InstanceId + " CheckUserAccountResponse Error", ex);
				return new IcAuthenticationResult()
				{
					IsAuthenticated = false,
					ErrorMessage = "Portal User is not Active.",
					ErrorDetails = "Exception: " + ex.Message
				};
			}
		}

		/// <summary>
		/// TryAgainLater lets the caller retry later. Every other failure returns at once with the
		/// raw response as details and is not logged here.
		/// </summary>
		private IcAuthenticationResult ProcessSendError(PayloadContext payloadContext)
		{
			IcAuthenticationResult response;
			switch (payloadContext.SendResult)
			{
				case SendResponseResultType.TryAgainLater:
					response = new IcAuthenticationResult()
					{
						IsAuthenticated = false,
						TryAgainLater = true,
						ErrorMessage = "Portal not available, try again later."
					};
					break;
				default:
					return new IcAuthenticationResult()
					{
						IsAuthenticated = false,
						ErrorMessage = "Unable to validate that portal user is active.",
						ErrorDetails = payloadContext.RawReturn
					};
			}

			// Only the TryAgainLater path reaches this log line, because the default case returns
			// early.
			Logger.Instance().ErrorFormat("{0} Failed {1} TryAgainLater: {2} ErrorMessage: {3}"
				, InstanceId
				, payloadContext.DiagnosticMessage
				, response.TryAgainLater
				, response.ErrorMessage);
			return response;
		}

		private string CreateDiagnosticMessage(IcAuthenticationUserRequest request)
		{
			return $"{InstanceId} Request for UserId {request.UserId}";
		}
	}
}
