/*
 * Sends a patient account authentication request to the portal, after first saving the person and
 * then the person's practice link there on demand. Send runs the two save calls in order, each
 * with a processor configuration looked up by name. If a save fails, it either queues the whole
 * authentication for a background retry, when the result asks to try again later, or records an
 * authentication failure. Only when both saves succeed does it build the request through
 * CreatePayload, send it, and interpret the outcome through ProcessSendSuccess or
 * ProcessSendError. Background retries serialize an IcPatientAuthenticationRequestDto to JSON and
 * enqueue it under this processor's InstanceId, using a database context opened just for the
 * enqueue.
 */
using System;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.ClientServices;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    /// <summary>
    /// Request processor for account authentication; the base class supplies the web client,
    /// Logger, InstanceId and SendPayloadContext used below.
    /// </summary>
    public class AuthenticateAccount : IcRequestProcessorBase, IAuthenticateAccount
    {
        private readonly IIcBackgroundTaskQueueService _backgroundTaskQueueService;
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IVendorPracticeIdService _vendorPracticeIdService;
        private readonly ISaveIndividualPersonOnDemand _saveIndividualPersonOnDemand;
        private readonly ISaveIndividualPracticePersonOnDemand _saveIndividualPracticePersonOnDemand;
        private readonly IIcAuthenticateAccountFailure _authenticateAccountFailure;
        /// <summary>
        /// Supplies the configurations for the two on-demand save processors, fetched by processor
        /// name each time Send runs.
        /// </summary>
        private readonly IRequestPayloadConfig _requestPayloadConfig;

        public AuthenticateAccount(
            IInteliChartWebClient inteliChartWebClient,
            IIcBackgroundTaskQueueService backgroundTaskQueueService,
            IAppServerDbContext dbContextProvider,
            IInteliChartLogger logger,
            IVendorPracticeIdService vendorPracticeIdService,
            IIcReviewDateService reviewDateService,
            ISaveIndividualPersonOnDemand saveIndividualPersonOnDemand,
            ISaveIndividualPracticePersonOnDemand saveIndividualPracticePersonOnDemand,
            IIcAuthenticateAccountFailure authenticateAccountFailure,
            IRequestPayloadConfig requestPayloadConfig)
            : base(inteliChartWebClient, logger, reviewDateService)
        {
            _backgroundTaskQueueService = backgroundTaskQueueService;
            _dbContextProvider = dbContextProvider;
            _vendorPracticeIdService = vendorPracticeIdService;
            _saveIndividualPersonOnDemand = saveIndividualPersonOnDemand;
            _saveIndividualPracticePersonOnDemand = saveIndividualPracticePersonOnDemand;
            _authenticateAccountFailure = authenticateAccountFailure;
            _requestPayloadConfig = requestPayloadConfig;
        }

        /// <summary>
        /// Deserializes the JSON parameters into an IcPatientAccountAuthenticationDto and delegates
        /// to the typed overload; a null processor or a null or empty parameter string yields null
        /// without parsing.
        /// </summary>
        public override PayloadContext CreatePayload(IcProcessorDto icProcessorDto, string parameters)
        {
            if (icProcessorDto == null || string.IsNullOrEmpty(parameters))
                return null;

            var authenticationDto = JsonConvert.DeserializeObject<IcPatientAccountAuthenticationDto>(parameters);
            return CreatePayload(icProcessorDto, authenticationDto);
        }

        /// <summary>
        /// Builds the portal request without sending it. A missing SelfRegisteredAccountId returns
        /// null, which Send treats as nothing to send.
        /// </summary>
        public PayloadContext CreatePayload(IcProcessorDto processorDto, IcPatientAccountAuthenticationDto authenticationDto)
        {
            if (processorDto == null || string.IsNullOrEmpty(authenticationDto.SelfRegisteredAccountId))
                return null;

            // VendorPersonId and VendorUserId arrive as Guids and are sent as their default string
            // form, hyphenated with 36 characters; the practice id comes from the service on every
            // call.
            var request = new IcPatientAuthenticationRequestDto
            {
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                VendorPersonId = authenticationDto.VendorPersonId.ToString(),
                SelfRegisteredAccountId = authenticationDto.SelfRegisteredAccountId,
                ParentAccountId = authenticationDto.ParentAccountId,
                VendorUserId = authenticationDto.VendorUserId.ToString()
            };

            // MessageObjectId keeps the person Guid so the context can be tied back to the person
            // the request is about.
            return new PayloadContext(processorDto)
            {
                MessageObjectId = authenticationDto.VendorPersonId,
                DiagnosticMessage = CreateDiagnosticMessage(authenticationDto),
                Payload = request
            };
        }

        public override PayloadContext Send(IcProcessorDto processorDto, string parameters, bool updateTransactedRow = false)
        {
            if (processorDto == null || string.IsNullOrEmpty(parameters))
                return null;

            var authenticationDto = JsonConvert.DeserializeObject<IcPatientAccountAuthenticationDto>(parameters);
            return Send(processorDto, authenticationDto);
        }

        /// <summary>
        /// The order matters: the person must be saved before the practice link, and both before
        /// authentication, so each later step only runs after the earlier one succeeds.
        /// </summary>
        public PayloadContext Send(IcProcessorDto processorDto, IcPatientAccountAuthenticationDto authenticationDto)
        {
            (PayloadContext payloadContext, IcSaveIndividualPersonOnDemandResult savePersonOnDemandResult) = SaveIndividualPersonOnDemand(authenticationDto.VendorPersonId);

            // On a failed person save, a TryAgainLater result queues the authentication itself for
            // retry; any other failure is recorded at once.
            if (!savePersonOnDemandResult.IsSuccess)
            {
                if (savePersonOnDemandResult.TryAgainLater)
                    SavePersonFailureResendUsingBackgroundTask(authenticationDto);
                else
                    _authenticateAccountFailure.AuthenticateAccountFailed(authenticationDto.VendorPersonId, authenticationDto.VendorUserId);

                // Returns the save call's context rather than an authentication context, so the
                // caller sees which step stopped the flow.
                return payloadContext;
            }

            (PayloadContext payloadContextAgain, IcSaveIndividualPracticePersonOnDemandResult savePracticePersonOnDemandResult) = SaveIndividualPracticePersonOnDemand(authenticationDto.VendorPersonId, authenticationDto.VendorUserId);
            // Same handling as the person save: retry later or record the failure, then return the
            // practice save's context.
            if (!savePracticePersonOnDemandResult.IsSuccess)
            {
                if (savePracticePersonOnDemandResult.TryAgainLater)
                    SavePersonFailureResendUsingBackgroundTask(authenticationDto);
                else
                    _authenticateAccountFailure.AuthenticateAccountFailed(authenticationDto.VendorPersonId, authenticationDto.VendorUserId);

                return payloadContextAgain;
            }

            var context = CreatePayload(processorDto, authenticationDto);

            // Reached when SelfRegisteredAccountId is empty; both saves have already run, but no
            // authentication is sent and no failure is recorded.
            if (context == null)
                return null;

            // The send result is stored on the context, so ProcessSendError can switch on it and
            // the caller can read it from the returned context.
            context.SendResult = SendPayloadContext(context);

            // Payload always holds the request built by CreatePayload here, so the cast gives
            // ProcessSendError a non-null request and lets it queue a TryAgainLater retry.
            var result = context.SendResult == SendResponseResultType.Success ? ProcessSendSuccess(context) : ProcessSendError(context, context.Payload as IcPatientAuthenticationRequestDto);
            // Records the failure only when the send or its response fails. A TryAgainLater send
            // result is queued for a background retry by ProcessSendError, which is given the request.
            if (!result.Success && context.SendResult != SendResponseResultType.TryAgainLater)
                _authenticateAccountFailure.AuthenticateAccountFailed(authenticationDto.VendorPersonId, authenticationDto.VendorUserId);

            // The returned context carries SendResult and RawReturn, but not the interpreted
            // response built above, which is only used to decide whether to record a failure.
            return context;
        }

        /// <summary>
        /// Wraps the person Guid in a save request, serializes it, and passes it with the named
        /// configuration to the on-demand saver, returning the saver's context and result
        /// unchanged.
        /// </summary>
        private (PayloadContext, IcSaveIndividualPersonOnDemandResult) SaveIndividualPersonOnDemand(Guid personUid)
        {
            var savePersonOnDemandConfiguration = _requestPayloadConfig.GetProcessorConfig("SaveIndividualPersonOnDemand");

            var request = new IcSaveIndividualPersonOnDemandRequest
            {
                PersonId = personUid
            };

            (PayloadContext payloadContext, IcSaveIndividualPersonOnDemandResult savePersonOnDemandResult) = _saveIndividualPersonOnDemand.SendOnDemand(savePersonOnDemandConfiguration, JsonConvert.SerializeObject(request));

            return (payloadContext, savePersonOnDemandResult);
        }

        /// <summary>
        /// Like the person save, but the request also carries the user Guid, so the link is saved
        /// for this person and user pair.
        /// </summary>
        private (PayloadContext, IcSaveIndividualPracticePersonOnDemandResult) SaveIndividualPracticePersonOnDemand(Guid personUid, Guid userUid)
        {
            var savePracticePersonOnDemandConfiguration = _requestPayloadConfig.GetProcessorConfig("SaveIndividualPracticePersonOnDemand");

            var request = new IcSaveIndividualPracticePersonOnDemandRequest
            {
                PersonId = personUid,
                UserId = userUid
            };

            (PayloadContext payloadContext, IcSaveIndividualPracticePersonOnDemandResult savePersonOnDemandResult) = _saveIndividualPracticePersonOnDemand.SendOnDemand(savePracticePersonOnDemandConfiguration, JsonConvert.SerializeObject(request));

            return (payloadContext, savePersonOnDemandResult);
        }

        /// <summary>
        /// Interprets a successful transport send. A body that cannot be parsed, including a null
        /// or empty one, gives a failure carrying the raw text. A parsed body reporting failure is
        /// logged and passes its error message on as details.
        /// </summary>
        private IcPatientAccountAuthenticationResponseDto ProcessSendSuccess(PayloadContext payloadContext)
        {
            try
            {
                var response = ConvertToDto(payloadContext.RawReturn);

                if (response == null)
                {
                    return new IcPatientAccountAuthenticationResponseDto
                    {
                        Success = false,
                        ErrorMessage = "Unable to send authentication request to portal.",
                        ErrorDetails = payloadContext.RawReturn
                    };
                }

                if (response.Success)
                {
                    return new IcPatientAccountAuthenticationResponseDto
                    {
                        Success = true,
                        ErrorMessage = "Authentication request has been sent to the portal."
                    };
                }
                else
                {
                    // Only this branch logs here. The unparsable-body case relies on the log
                    // written by ConvertToDto, which records the raw text but not the diagnostic
                    // message.
                    Logger.Instance().ErrorFormat("{0} Failed {1} {2}", InstanceId, payloadContext.DiagnosticMessage, response.ErrorMessage);

                    return new IcPatientAccountAuthenticationResponseDto
                    {
                        Success = response.Success,
                        ErrorMessage = "Unable to send authentication request to portal.",
                        ErrorDetails = response.ErrorMessage
                    };
                }
            }
            catch (Exception ex) when (ex is ArgumentException || ex is JsonException)
            {
                // Logged with the exception, and the exception text is put into ErrorDetails so
                // the caller's response shows it.
                Logger.Instance().Error(InstanceId + " NewEntityResponse Error", ex);
                return new IcPatientAccountAuthenticationResponseDto
                {
                    Success = false,
                    ErrorMessage = "Unable to send authentication request to portal.",
                    ErrorDetails = "Exception: " + ex
                };
            }
        }

        /// <summary>
        /// Maps a non-success send result to a failed response and logs it. Only TryAgainLater has
        /// a side effect, and only when a request is supplied.
        /// </summary>
        private IcPatientAccountAuthenticationResponseDto ProcessSendError(PayloadContext payloadContext, IcPatientAuthenticationRequestDto request = null)
        {
            IcPatientAccountAuthenticationResponseDto response;

            switch (payloadContext.SendResult)
            {
                // Queues the same request for a background retry; with no request, the failure is
                // only reported and logged.
                case SendResponseResultType.TryAgainLater:
                    if (request != null)
                        ResendUsingBackgroundTask(request);

                    response = new IcPatientAccountAuthenticationResponseDto
                    {
                        Success = false,
                        ErrorMessage = "Portal not available, try again later."
                    };
                    break;
                // If the portal returned no body, the details fall back to a fixed text so the log
                // line still shows why the send failed.
                case SendResponseResultType.NotAuthorized:
                    response = new IcPatientAccountAuthenticationResponseDto
                    {
                        Success = false,
                        ErrorMessage = "Not authorized, unable to send authentication request to portal.",
                        ErrorDetails = payloadContext.RawReturn ?? "Not Authorized."
                    };
                    break;
                // Any other result keeps the raw portal body, which may be null, as the details.
                default:
                    response = new IcPatientAccountAuthenticationResponseDto
                    {
                        Success = false,
                        ErrorMessage = "Unable to send authentication request to portal.",
                        ErrorDetails = payloadContext.RawReturn
                    };
                    break;
            }

            // One log line per failed send, whatever the branch, combining the diagnostic message
            // with the chosen error message and details.
            Logger.Instance().ErrorFormat("{0} Failed {1} ErrorMessage: {2} Details: {3}", InstanceId, payloadContext.DiagnosticMessage, response.ErrorMessage, response.ErrorDetails);
            return response;
        }

        /// <summary>
        /// Serializes the request to JSON and enqueues it under this processor's InstanceId, so the
        /// retry is handled by the same processor.
        /// </summary>
        private void ResendUsingBackgroundTask(IcPatientAuthenticationRequestDto request)
        {
            var payload = JsonConvert.SerializeObject(request);

            // The queue needs its own database context; the enqueue completes before it is disposed.
            using (var context = _dbContextProvider.GetDefaultObjectContext(nameof(AuthenticateAccount)))
            {
                // Blocks until the enqueue finishes, so the context is not disposed while the
                // queue is still using it.
                _backgroundTaskQueueService.EnqueueAsync(context, InstanceId, payload).GetAwaiter().GetResult();
            };
        }

        /// <summary>
        /// Rebuilds the same request CreatePayload would build, so when a save step asks to try
        /// later, the whole authentication is queued for retry rather than the save alone.
        /// </summary>
        private void SavePersonFailureResendUsingBackgroundTask(IcPatientAccountAuthenticationDto authenticationDto)
        {
            var request = new IcPatientAuthenticationRequestDto
            {
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                VendorPersonId = authenticationDto.VendorPersonId.ToString(),
                SelfRegisteredAccountId = authenticationDto.SelfRegisteredAccountId,
                ParentAccountId = authenticationDto.ParentAccountId,
                VendorUserId = authenticationDto.VendorUserId.ToString()
            };

            var payload = JsonConvert.SerializeObject(request);

            // Same pattern as ResendUsingBackgroundTask: a fresh context for the enqueue, waited
            // on synchronously before the context is disposed.
            using (var context = _dbContextProvider.GetDefaultObjectContext(nameof(AuthenticateAccount)))
            {
                _backgroundTaskQueueService.EnqueueAsync(context, InstanceId, payload).GetAwaiter().GetResult();
            };
        }

        /// <summary>
        /// For example, it gives "Account Authentication request for PersonId " followed by the
        /// person's Guid, used in log lines and on the payload context.
        /// </summary>
        private string CreateDiagnosticMessage(IcPatientAccountAuthenticationDto authenticationDto)
        {
            return string.Format("Account Authentication request for PersonId {0}", authenticationDto.VendorPersonId);
        }
        /// <summary>
        /// Returns null instead of throwing when the body is not valid NewEntityResponse JSON. A
        /// null body raises ArgumentNullException, which is caught as an ArgumentException. An
        /// empty string deserializes to null without an exception.
        /// </summary>
        private NewEntityResponse ConvertToDto(string receivedJson)
        {
            try
            {
                return JsonConvert.DeserializeObject<NewEntityResponse>(receivedJson);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is JsonException)
            {
                Logger.Instance().Error(InstanceId + " - Unable to deserialize received " + receivedJson);
            }

            return null;
        }
    }
}
