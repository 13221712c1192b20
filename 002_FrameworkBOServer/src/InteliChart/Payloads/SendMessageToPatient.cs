/*
 * Sends a practice message to a patient through the portal service, either from a queued call to
 * Send with JSON parameters or on demand with a typed request. Both paths build the payload with
 * the injected payload creator and send it. Each path maps the outcome into an
 * IcSendMessageToPatientResponse and records that response through the portal message lookup. It
 * then reports a delivery failure when the result is neither a success nor pending retry. Only a
 * successful reply updates the review date. An on-demand send that gets TryAgainLater is queued
 * again as a background task holding the serialized request.
 */
namespace FrameworkBO.Server.InteliChart.Payloads {
using System;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.PatientInteraction;
using cyviRix.FrameworkBO.InteliChart.ClientServices;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using Newtonsoft.Json;

//Certification - Practice records acknowledgement for every Inbound and Outbound Notification message sent via the Integration.
//Includes for failed notifications.
//  SendMessageToPatient

public class SendMessageToPatient : IcRequestProcessorBase, ISendMessageToPatient {
  private readonly ISendMessageToPatientPayloadCreator _sendMessageToPatientPayloadCreator;
  private readonly IIcPatientPortalMessageLookup _portalMessageLookup;
  private readonly IIcReviewDateService _reviewDateService;
  private readonly IIcBackgroundTaskQueueService _backgroundTaskQueueService;
  private readonly IAppServerDbContext _dbContextProvider;
  private readonly IInteliChartConfigurationService _configurationService;
  private readonly IIcMessageToPatientDeliveryFailure _messageToPatientDeliveryFailure;

  public SendMessageToPatient(IInteliChartWebClient inteliChartWebClient, IIcReviewDateService reviewDateService, ISendMessageToPatientPayloadCreator sendMessageToPatientPayloadCreator,
    IIcPatientPortalMessageLookup portalMessageLookup, IIcBackgroundTaskQueueService backgroundTaskQueueService, IAppServerDbContext dbContextProvider, IInteliChartConfigurationService configurationService,
    IIcMessageToPatientDeliveryFailure messageToPatientDeliveryFailure, IInteliChartLogger logger) : base(inteliChartWebClient, logger, reviewDateService) {
    _sendMessageToPatientPayloadCreator = sendMessageToPatientPayloadCreator;
    _portalMessageLookup = portalMessageLookup;
    _reviewDateService = reviewDateService;
    _backgroundTaskQueueService = backgroundTaskQueueService;
    _dbContextProvider = dbContextProvider;
    _configurationService = configurationService;
    _messageToPatientDeliveryFailure = messageToPatientDeliveryFailure;
    }

  /// <summary>
  /// This returns null for a missing DTO or empty parameters. Otherwise the parameters must be the
  /// JSON of an IcSendMessageToPatientRequest, the same shape that ResendUsingBackgroundTask
  /// enqueues.
  /// </summary>
  public override PayloadContext CreatePayload(IcProcessorDto icProcessorDto, string parameters) {
    if (icProcessorDto == null || string.IsNullOrEmpty(parameters)) {
      return null;
      }

    var request = JsonConvert.DeserializeObject<IcSendMessageToPatientRequest>(parameters);
    return _sendMessageToPatientPayloadCreator.CreatePayload(icProcessorDto, request);
    }

  public override PayloadContext Send(IcProcessorDto icProcessorDto, string parameters, bool updateTransactedRow = false) {
    Logger.Instance().DebugFormat("Send Payload START: {0}", InstanceId);
    var payloadContext = CreatePayload(icProcessorDto, parameters);
    if (payloadContext == null) {
      return null;
      }

    // When the payload creator already rejected the message locally, nothing is sent, and the
    // context is returned without recording a result or reporting a failure.
    if (payloadContext.IsLocalReject) {
      return payloadContext;
      }

    // This path stores the result of SendPayloadContext itself, while the on-demand path reads
    // SendResult after SendPayloadOnDemand.
    payloadContext.SendResult = SendPayloadContext(payloadContext);

    var result = payloadContext.SendResult == SendResponseResultType.Success ? ProcessSendSuccess(payloadContext) : ProcessSendError(payloadContext);
    UpdatePatientPortalMessage(result, false);
    // Delivery failure is reported only for a final failure. A TryAgainLater result is left for a
    // later retry.
    if (!result.Success && !result.TryAgainLater) {
      _messageToPatientDeliveryFailure.MessageDeliveryFailed(result.MessageId);
      }
    return payloadContext;
    }

  public PayloadContext CreatePayload(IcProcessorDto icProcessorDto, IcSendMessageToPatientRequest request) {
    return _sendMessageToPatientPayloadCreator.CreatePayload(icProcessorDto, request);
    }

  public (PayloadContext payloadContext, IcSendMessageToPatientResponse result) SendOnDemand(IcProcessorDto icProcessorDto, IcSendMessageToPatientRequest request) {
    var payloadContext = CreatePayload(icProcessorDto, request);
    // When the creator could not build a payload, the message is recorded as not sent without
    // contacting the service. This branch does not call MessageDeliveryFailed.
    if (payloadContext.Payload == null) {
      return UnableToSendError(request.MessageId, payloadContext);
      }

    SendPayloadOnDemand(payloadContext, true);

    // The request is passed along only here, so a TryAgainLater on demand can be queued again. The
    // queued Send path never passes it.
    var result = payloadContext.SendResult == SendResponseResultType.Success ? ProcessSendSuccess(payloadContext) : ProcessSendError(payloadContext, true, request);
    UpdatePatientPortalMessage(result, true);
    if (!result.Success && !result.TryAgainLater) {
      _messageToPatientDeliveryFailure.MessageDeliveryFailed(result.MessageId);
      }
    return (payloadContext, result);
    }

  #region Send Results

  /// <summary>
  /// A parsed success gives the new entity's Id as ReplyMessageId and stamps the review date.
  /// MessageId falls back to Guid.Empty when the context has no object id.
  /// </summary>
  private IcSendMessageToPatientResponse ProcessSendSuccess(PayloadContext payloadContext) {
    try {
      var newEntityResponse = ConvertToDto<NewEntityResponse>(payloadContext.RawReturn);
      if (newEntityResponse.Success) {
        UpdateReviewDate(payloadContext);
        return new IcSendMessageToPatientResponse {
          Success = true,
          ReplyMessageId = newEntityResponse.Id,
          MessageId = payloadContext.MessageObjectId ?? Guid.Empty,
          ErrorMessage = "Message sent to the patient.",
          IcMessageLogUid = payloadContext.IcMessageLogUid
          };
        }

      Logger.Instance().ErrorFormat("{0} Failed {1} {2}", InstanceId, payloadContext.DiagnosticMessage, newEntityResponse.ErrorMessage);

      return new IcSendMessageToPatientResponse {
        Success = newEntityResponse.Success,
        ErrorMessage = "Message not sent to patient.",
        ErrorDetails = newEntityResponse.ErrorMessage,
        MessageId = payloadContext.MessageObjectId ?? Guid.Empty,
        IcMessageLogUid = payloadContext.IcMessageLogUid
        };
      }
    catch (Exception ex) when (ex is JsonException || ex is ArgumentException) {
      // Unlike the other branches, ErrorDetails here holds the whole exception text, stack trace
      // included, not just its message.
      Logger.Instance().Error(InstanceId + " NewEntityResponse Error", ex);
      return new IcSendMessageToPatientResponse {
        Success = false,
        ErrorMessage = "Message not sent to patient.",
        ErrorDetails = "Exception: " + ex,
        MessageId = payloadContext.MessageObjectId ?? Guid.Empty,
        IcMessageLogUid = payloadContext.IcMessageLogUid
        };
      }
    }

  /// <summary>
  /// Each branch builds a failed response, and all of them fall through to the single log line
  /// below. NotAuthorized falls back to "Not Authorized." when there is no raw reply, while Failure
  /// and unknown values keep RawReturn even when it is null.
  /// </summary>
  private IcSendMessageToPatientResponse ProcessSendError(PayloadContext payloadContext, bool isOnDemand = false, IcSendMessageToPatientRequest request = null) {
    IcSendMessageToPatientResponse result;
    switch (payloadContext.SendResult) {
      case SendResponseResultType.TryAgainLater:
        if (isOnDemand && request != null) {
          ResendUsingBackgroundTask(request);
          }
        result = new IcSendMessageToPatientResponse {
          Success = false,
          TryAgainLater = true,
          ErrorMessage = "Message not sent to patient - delivery pending.",
          MessageId = payloadContext.MessageObjectId ?? Guid.Empty,
          IcMessageLogUid = payloadContext.IcMessageLogUid
          };
        break;
      case SendResponseResultType.NotAuthorized:
        result = new IcSendMessageToPatientResponse {
          Success = false,
          ErrorMessage = "Message not sent to patient - not authorized.",
          ErrorDetails = payloadContext.RawReturn ?? "Not Authorized.",
          MessageId = payloadContext.MessageObjectId ?? Guid.Empty,
          IcMessageLogUid = payloadContext.IcMessageLogUid
          };
        break;
      case SendResponseResultType.Failure:
      default:
        result = new IcSendMessageToPatientResponse {
          Success = false,
          ErrorMessage = "Message not sent to patient.",
          ErrorDetails = payloadContext.RawReturn,
          MessageId = payloadContext.MessageObjectId ?? Guid.Empty,
          IcMessageLogUid = payloadContext.IcMessageLogUid
          };
        break;
      }

    Logger.Instance().ErrorFormat("{0} Failed {1} TryAgainLater: {2} ErrorMessage: {3} Details: {4}", InstanceId, payloadContext.DiagnosticMessage, result.TryAgainLater, result.ErrorMessage, result.ErrorDetails);
    return result;
    }

  /// <summary>
  /// The request is stored as JSON under this processor's InstanceId, with a priority read from
  /// configuration. This is the format the string CreatePayload overload deserializes.
  /// </summary>
  private void ResendUsingBackgroundTask(IcSendMessageToPatientRequest request) {
    var jsonComment = JsonConvert.SerializeObject(request);
    using (var dbContext = _dbContextProvider.GetDefaultObjectContext("SendMessageToPatient")) {
      // The enqueue completes before the context is disposed when the using block ends.
      _backgroundTaskQueueService.EnqueueAsync(dbContext, InstanceId, jsonComment, _configurationService.ResendMessageToPatientWithPriority()).GetAwaiter().GetResult();
      }
    }
  #endregion

  /// <summary>
  /// This records the message as not sent using the request's MessageId, since the context may not
  /// carry one. No IcMessageLogUid is set because nothing was sent.
  /// </summary>
  private (PayloadContext payloadContext, IcSendMessageToPatientResponse response) UnableToSendError(Guid messageId, PayloadContext payloadContext) {
    var response = new IcSendMessageToPatientResponse(false) {
      Success = false,
      ErrorMessage = "Message not sent to patient.",
      ErrorDetails = payloadContext.RawReturn,
      MessageId = messageId
      };
    UpdatePatientPortalMessage(response, false);

    return (payloadContext, response);
    }

  /// <summary>
  /// Recording goes through the portal message lookup. unCompleteMessage defaults to false, and no
  /// caller shown here sets it.
  /// </summary>
  private void UpdatePatientPortalMessage(IcSendMessageToPatientResponse response, bool onDemand, bool unCompleteMessage = false) {
    _portalMessageLookup.UpdatePatientPortalMessage(response, unCompleteMessage);
    }

  private void UpdateReviewDate(PayloadContext payloadContext) {
    // The review date is stamped in UTC at the moment a successful reply is handled.
    var now = DateTime.UtcNow;
    _reviewDateService.UpdateReviewDate(payloadContext, now, true);
    }
  }
}
