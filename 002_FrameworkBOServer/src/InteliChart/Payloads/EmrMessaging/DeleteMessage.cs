/*
 * Sends requests to delete a patient message at the portal and turns the outcome into an
 * IcDeleteMessageResponse. There are two entry points. Send takes the request as a JSON string,
 * and SendOnDemand takes a typed request from a user action. Both build the payload through the
 * injected payload creator, send it through base class methods, and then map the send result
 * through ProcessSendSuccess or ProcessSendError. A successful delete updates the review date.
 * Send reports failures that will not be retried to the delivery-failure service. SendOnDemand
 * instead queues a background resend when the portal asks to try again later.
 */
using System;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.PatientInteraction;
using FrameworkBO.Server.InteliChart.PatientInteraction.SecureMessaging;
using cyviRix.FrameworkBO.InteliChart.ClientServices;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Newtonsoft.Json;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.Payloads.EmrMessaging
{
    public class DeleteMessage : IcRequestProcessorBase, IDeleteMessage
    {
        private readonly IIcDeleteMessagePayloadCreator _deleteMessagePayloadCreator;
        private readonly IIcPatientPortalMessageLookup _portalMessageLookup;
        /// <summary>
        /// The same review date service is also handed to the base constructor. Here it is used
        /// only after a confirmed delete.
        /// </summary>
        private readonly IIcReviewDateService _reviewDateService;
        private readonly IIcBackgroundTaskQueueService _backgroundTaskQueueService;
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IInteliChartConfigurationService _configurationService;
        /// <summary>
        /// Called only from Send, for failures that are neither successful nor retryable.
        /// </summary>
        private readonly IIcDeleteMessageDeliveryFailure _deleteMessageFailure;

        public DeleteMessage(IInteliChartWebClient inteliChartWebClient, IIcReviewDateService reviewDateService, IIcDeleteMessagePayloadCreator deleteMessagePayloadCreator,
            IIcPatientPortalMessageLookup portalMessageLookup, IIcBackgroundTaskQueueService backgroundTaskQueueService, IAppServerDbContext dbContextProvider, IInteliChartConfigurationService configurationService, IInteliChartLogger logger, IIcDeleteMessageDeliveryFailure deleteMessageFailure) : base(inteliChartWebClient, logger, reviewDateService)
        {
            _deleteMessagePayloadCreator = deleteMessagePayloadCreator;
            _portalMessageLookup = portalMessageLookup;
            _reviewDateService = reviewDateService;
            _backgroundTaskQueueService = backgroundTaskQueueService;
            _dbContextProvider = dbContextProvider;
            _configurationService = configurationService;
            _deleteMessageFailure = deleteMessageFailure;
        }

        public override PayloadContext CreatePayload(IcProcessorDto icProcessorDto, string parameters)
        {
            // A missing processor or empty parameter text yields null, and Send then returns null
            // without sending.
            if (icProcessorDto == null || string.IsNullOrEmpty(parameters))
            {
                return null;
            }

            // This deserialization is not wrapped in a try block, so malformed JSON throws out of
            // CreatePayload and Send.
            var request = JsonConvert.DeserializeObject<IcDeleteMessageRequest>(parameters);

            return _deleteMessagePayloadCreator.CreatePayload(icProcessorDto, request);
        }

        public override PayloadContext Send(IcProcessorDto icProcessorDto, string parameters, bool updateTransactedRow = false)
        {
            Logger.Instance().DebugFormat("Send Payload START: {0}", InstanceId);

            var payloadContext = CreatePayload(icProcessorDto, parameters);
            if (payloadContext == null)
            {
                return null;
            }

            // A locally rejected context is returned unsent. No response is built for it, so no
            // failure is reported.
            if (payloadContext.IsLocalReject)
            {
                return payloadContext;
            }
            
            payloadContext.SendResult = SendPayloadContext(payloadContext);

            // A transport-level success still goes through ProcessSendSuccess, because the
            // portal's reply body can itself report failure.
            var response = payloadContext.SendResult == SendResponseResultType.Success
                ? ProcessSendSuccess(payloadContext)
                : ProcessSendError(payloadContext);

            // TryAgainLater responses are left out, so a temporary outage is not recorded as a
            // delivery failure. The MessageId passed here is the context's MessageObjectId, or
            // Guid.Empty when that is null.
            if (!response.Success && !response.TryAgainLater)
            {
                _deleteMessageFailure.DeleteMessageDeliveryFailed(response.MessageId);
            }
            return payloadContext;
        }

        /// <summary>
        /// Create a request payload object, but do not send
        /// </summary>
        public PayloadContext CreatePayload(IcProcessorDto icProcessorDto, IcDeleteMessageRequest request)
        {
            return _deleteMessagePayloadCreator.CreatePayload(icProcessorDto, request);
        }

        /// <summary>
        /// Send a delete message on demand by a user
        /// </summary>
        public (PayloadContext, IcDeleteMessageResponse) SendOnDemand(IcProcessorDto icProcessorDto, IcDeleteMessageRequest request)
        {
            var payloadContext = CreatePayload(icProcessorDto, request);
            // A context with no payload is answered with an error response and is never sent.
            if (payloadContext.Payload == null)
            {
                return UnableToSendError(request.MessageId, payloadContext);
            }

            SendPayloadOnDemand(payloadContext, true);

            // Unlike Send, this path passes the on-demand flag and the request, so a TryAgainLater
            // result queues a resend.
            var response = payloadContext.SendResult == SendResponseResultType.Success
                ? ProcessSendSuccess(payloadContext)
                : ProcessSendError(payloadContext, true, request);

            return (payloadContext, response);
        }

        private IcDeleteMessageResponse ProcessSendSuccess(PayloadContext payloadContext)
        {
            DeleteMessageResponse response;

            try
            {
                // The portal reply is parsed first. The review date is updated only when the
                // parsed body reports success, not just when the HTTP send succeeded.
                response = ConvertToDto<DeleteMessageResponse>(payloadContext.RawReturn);
                if (response.Success)
                {
                    UpdateReviewDate(payloadContext);
                    return new IcDeleteMessageResponse
                    {
                        ResultCode = response.ResultCode,
                        Success = true,
                        MessageId = payloadContext.MessageObjectId ?? Guid.Empty,
                        ErrorMessage = "Message has been deleted at the portal.",
                        IcMessageLogUid = payloadContext.IcMessageLogUid
                    };
                }
                // The branch below is reached when the reply parsed but reported failure, so
                // Success copies a false value and the portal's own error text goes into
                // ErrorDetails.
                Logger.Instance().ErrorFormat("{0} Failed {1} {2}", InstanceId,
                    payloadContext.DiagnosticMessage, response.ErrorMessage);
                return new IcDeleteMessageResponse
                {
                    ResultCode = response.ResultCode,
                    Success = response.Success,
                    MessageId = payloadContext.MessageObjectId ?? Guid.Empty,
                    ErrorMessage = "Unable to delete message.",
                    ErrorDetails = response.ErrorMessage,
                    IcMessageLogUid = payloadContext.IcMessageLogUid
                };
            }
            catch (Exception ex) when (ex is ArgumentException || ex is JsonException)
            {
                // Only argument and JSON errors from parsing are caught here. Any other exception
                // propagates to the caller.
                Logger.Instance().Error(InstanceId + " NewEntityResponse Error", ex);
                return new IcDeleteMessageResponse
                {
                    Success = false,
                    MessageId = payloadContext.MessageObjectId ?? Guid.Empty,
                    ErrorMessage = "Unable to delete message.",
                    ErrorDetails = "Exception: " + ex,
                    IcMessageLogUid = payloadContext.IcMessageLogUid
                };
            }

        }

        private IcDeleteMessageResponse ProcessSendError(PayloadContext payloadContext, bool isOnDemand = false,
            IcDeleteMessageRequest request = null)
        {
            // The body is parsed before the switch because every branch copies its ResultCode.
            var response = ConvertToDto<DeleteMessageResponse>(payloadContext.RawReturn);
            IcDeleteMessageResponse icResponse;
            switch (payloadContext.SendResult)
            {
                case SendResponseResultType.TryAgainLater:
                    // The resend is queued only for on-demand sends with a request. The scheduled
                    // Send path does not resend, and it also does not report a failure.
                    if (isOnDemand && request != null)
                    {
                        ResendUsingBackgroundTask(request);
                    }
                    icResponse = new IcDeleteMessageResponse
                    {
                        ResultCode = response.ResultCode,
                        Success = false,
                        TryAgainLater = true,
                        MessageId = payloadContext.MessageObjectId ?? Guid.Empty,
                        ErrorMessage = "Portal not available, try again later.",
                        IcMessageLogUid = payloadContext.IcMessageLogUid
                    };
                    break;
                case SendResponseResultType.NotAuthorized:
                    icResponse = new IcDeleteMessageResponse
                    {
                        ResultCode = response.ResultCode,
                        Success = false,
                        MessageId = payloadContext.MessageObjectId ?? Guid.Empty,
                        ErrorMessage = "Unable to send message to patient.",
                        ErrorDetails = payloadContext.RawReturn ?? "Not Authorized.",
                        IcMessageLogUid = payloadContext.IcMessageLogUid
                    };
                    break;
                case SendResponseResultType.Failure:
                // Failure and any unlisted result type share the same generic response, with the
                // raw reply as its details.
                default:
                    icResponse = new IcDeleteMessageResponse
                    {
                        ResultCode = response.ResultCode,
                        Success = false,
                        MessageId = payloadContext.MessageObjectId ?? Guid.Empty,
                        ErrorMessage = "Unable to send message to patient.",
                        ErrorDetails = payloadContext.RawReturn,
                        IcMessageLogUid = payloadContext.IcMessageLogUid
                    };
                    break;
            }
            // Every error path is logged once here, including whether it is retryable.
            Logger.Instance().ErrorFormat("{0} Failed {1} TryAgainLater: {2} ErrorMessage: {3} Details: {4}",
                InstanceId,
                payloadContext.DiagnosticMessage,
                icResponse.TryAgainLater,
                icResponse.ErrorMessage,
                icResponse.ErrorDetails);
            return icResponse;
        }

        private void ResendUsingBackgroundTask(IcDeleteMessageRequest request)
        {
            // The request is serialized back to JSON so the background task can replay it later.
            var json = JsonConvert.SerializeObject(request);
            using (var oc = _dbContextProvider.GetDefaultObjectContext($"{nameof(DeleteMessage)}"))
            {
                // The enqueue is awaited synchronously with GetAwaiter().GetResult(), so the
                // object context stays open until enqueueing finishes. Any exception surfaces
                // unwrapped instead of as an AggregateException.
                _backgroundTaskQueueService.EnqueueAsync(oc, InstanceId, json, _configurationService.ResendDeleteMessageToPatientWithPriority(), 10).GetAwaiter().GetResult();
            }
        }

        private (PayloadContext, IcDeleteMessageResponse) UnableToSendError(Guid messageId, PayloadContext payloadContext)
        {
            // The MessageId comes from the request, because a context with no payload may not
            // carry one.
            var response = new IcDeleteMessageResponse(false)
            {
                Success = false,
                ErrorMessage = "Unable to delete message.",
                ErrorDetails = payloadContext.RawReturn,
                MessageId = messageId
            };
            return (payloadContext, response);
        }

        private void UpdateReviewDate(PayloadContext payloadContext)
        {
            // Stored as UTC at the moment the delete is confirmed.
            var reviewDate = DateTime.UtcNow;
            _reviewDateService.UpdateReviewDate(payloadContext, reviewDate, true);
        }
    }
}
