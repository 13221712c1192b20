/*
 * Fetches the data of one attachment on a patient message, on demand. The request's message and
 * attachment ids are wrapped as SecureId encrypted values and sent with the base class's
 * SendPayloadOnDemand. Before the outcome is read, a response object is pre-filled with the
 * request's ids. A parsed successful reply is attached to that object. On failure, the object is
 * rewritten by CreateGetAttachmentDataResponseOnError into a user-facing message, which names the
 * attachment when a name is known. The string-based CreatePayload and Send overrides throw, so
 * only the typed path works.
 */
namespace FrameworkBO.Server.InteliChart.Payloads {
using System;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Newtonsoft.Json;

//Certification - Patient reviews and/or downloads individual documents. (e.g., clinical statement, prescription.)
public class GetAttachmentData : IcRequestProcessorBase, IGetAttachmentData {
  /// <summary>
  /// This user-facing text is used when the reply carries no attachment name, or only whitespace.
  /// </summary>
  private const string AttachmentNotAvailable = "Attachment not available. Try viewing message with attachment on Practice Portal.";

  public GetAttachmentData(IInteliChartWebClient inteliChartWebClient, IInteliChartLogger logger, IIcReviewDateService reviewDateService) : base(inteliChartWebClient, logger, reviewDateService) {
    }

  public PayloadContext CreatePayload(IcProcessorDto icProcessorDto, IcGetAttachmentDataRequest request) {
    var payload = new EmrAttachmentDataRequest {
      MessageId = new SecureId {EncryptedValue = request.MessageId},
      AttachmentId = new SecureId {EncryptedValue = request.AttachmentId}
      };

    var payloadContext = new PayloadContext(icProcessorDto) {
      MessageObjectId = request.PersonId,
      DiagnosticMessage = CreateDiagnosticMessage(request),
      Payload = payload
      };
    return payloadContext;
    }

  /// <summary>
  /// The ids are copied from the request before sending, so every return path, failed ones
  /// included, still reports which message, attachment and person it concerns.
  /// </summary>
  public (PayloadContext payloadContext, IcGetAttachmentDataResponse result) SendOnDemand(IcProcessorDto icProcessorDto, IcGetAttachmentDataRequest request) {
    var payloadContext = CreatePayload(icProcessorDto, request);
    if (payloadContext == null) {
      return (null, null);
      }
    SendPayloadOnDemand(payloadContext);

    var getAttachmentDataResponse = new IcGetAttachmentDataResponse {
      MessageId = request.MessageId,
      AttachmentId = request.AttachmentId,
      PersonId = request.PersonId
      };

    var result = payloadContext.SendResult == SendResponseResultType.Success ? ProcessSendSuccess(payloadContext, getAttachmentDataResponse) : ProcessSendError(payloadContext, getAttachmentDataResponse);

    return (payloadContext, result);
    }

  public override PayloadContext CreatePayload(IcProcessorDto icProcessorDto, string parameters) {
    return CreatePayload(icProcessorDto);
    }

  public override PayloadContext CreatePayload(IcProcessorDto icProcessorDto) {
    throw new NotImplementedException("CreatePayload");
    }

  public override PayloadContext Send(IcProcessorDto icProcessorDto, string parameters, bool updateTransactedRow = false) {
    throw new NotImplementedException("Send");
    }

  private IcGetAttachmentDataResponse ProcessSendSuccess(PayloadContext payloadContext, IcGetAttachmentDataResponse getAttachmentDataResponse) {
    try {
      // This calls the private ConvertToDto below, not a generic base method. A parse failure
      // therefore comes back as a response with Success false and the exception text, and does not
      // throw.
      var response = ConvertToDto(payloadContext.RawReturn);
      if (response.Success) {
        getAttachmentDataResponse.AttachmentDataResponse = response;
        return getAttachmentDataResponse;
        }

      Logger.Instance().ErrorFormat("{0} Failed SendResult: {1} DiagnosticMessage {2} IcMessageLogUid {3} ErrorMessage: {4}",
        InstanceId, payloadContext.SendResult, payloadContext.DiagnosticMessage, payloadContext.IcMessageLogUid, response.ErrorMessage);
      // The reply must be attached before the helper runs, because the helper reads and rewrites
      // AttachmentDataResponse's ErrorMessage and Name.
      getAttachmentDataResponse.AttachmentDataResponse = response;
      CreateGetAttachmentDataResponseOnError(getAttachmentDataResponse);

      return getAttachmentDataResponse;
      }
    catch (Exception ex) when (ex is JsonException || ex is ArgumentException) {
      Logger.Instance().Error(InstanceId + " AttachmentDataResponse Error", ex);
      CreateGetAttachmentDataResponseOnError(getAttachmentDataResponse);
      // This runs after the helper, so it replaces the ErrorDetails the helper just set with the
      // exception message.
      getAttachmentDataResponse.ErrorDetails = "Exception: " + ex.Message;

      return getAttachmentDataResponse;
      }
    }

  private IcGetAttachmentDataResponse ProcessSendError(PayloadContext payloadContext, IcGetAttachmentDataResponse getAttachmentDataResponse) {
    Logger.Instance().ErrorFormat("{0} Failed SendResult: {1} DiagnosticMessage {2} IcMessageLogUid {3} ErrorMessage: {4} ErrorDetails {5}",
      InstanceId, payloadContext.SendResult, payloadContext.DiagnosticMessage, payloadContext.IcMessageLogUid, getAttachmentDataResponse.AttachmentDataResponse.ErrorMessage, getAttachmentDataResponse.ErrorDetails);

    getAttachmentDataResponse.ErrorDetails = payloadContext.RawReturn;
    CreateGetAttachmentDataResponseOnError(getAttachmentDataResponse);

    return getAttachmentDataResponse;
    }

  /// <summary>
  /// This moves the service's original error text into ErrorDetails, then overwrites ErrorMessage
  /// with portal advice. For example, Name "scan.pdf" gives "Attachment scan.pdf not available. Try
  /// viewing message with attachment on Practice Portal."
  /// </summary>
  private void CreateGetAttachmentDataResponseOnError(IcGetAttachmentDataResponse getAttachmentDataResponse) {
    getAttachmentDataResponse.ErrorDetails = getAttachmentDataResponse.AttachmentDataResponse.ErrorMessage;
    getAttachmentDataResponse.AttachmentDataResponse.ErrorMessage = string.IsNullOrWhiteSpace(getAttachmentDataResponse.AttachmentDataResponse.Name) ? AttachmentNotAvailable
      : "Attachment " + getAttachmentDataResponse.AttachmentDataResponse.Name + " not available. Try viewing message with attachment on Practice Portal.";
    }

  private string CreateDiagnosticMessage(IcGetAttachmentDataRequest request) {
    return string.Format("{0} Request for UserId {1}", InstanceId, request.PersonId);
    }

  /// <summary>
  /// Deserialization errors of argument or JSON type become a failed AttachmentDataResponse holding
  /// the full exception text, so callers always get an object back instead of an exception.
  /// </summary>
  private AttachmentDataResponse ConvertToDto(string receivedJson) {
    try {
      var attachmentDataResponse = JsonConvert.DeserializeObject<AttachmentDataResponse>(receivedJson);
      return attachmentDataResponse;
      }
    catch (Exception ex) when (ex is ArgumentException || ex is JsonException) {
      return new AttachmentDataResponse {
        Success = false,
        ErrorMessage = string.Format("GetAttachmentData Unable to deserialize received message.  {0}", ex)
        };
      }
    }
  }
}
