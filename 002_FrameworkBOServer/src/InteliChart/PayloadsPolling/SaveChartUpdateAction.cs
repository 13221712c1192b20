/*
 * Sends a chart update action, meaning an entity id, entity type, action and vendor practice id,
 * to a remote polling endpoint and interprets the reply. There are two Send overloads. One uses
 * metadata built in the constructor. The other takes the caller's metadata plus JSON-encoded
 * details, which it deserializes first. Both build a payload context and send it through the web
 * client. If the transport succeeds, the response is parsed into success or failure and a forced
 * resend is requested; if it fails, the overload only logs. Both overloads log the start, and the
 * completion with the final status.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using System;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.Payloads;
using FrameworkBO.Server.InteliChart.PatientInteraction;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    public class SaveChartUpdateAction : IcRequestProcessorBase, ISaveChartUpdateAction
    {
        private readonly IInteliChartWebClient _inteliChartWebClient;
        private readonly IInteliChartLogger _logger;
        private readonly IcProcessorDto _processorMetaData;
        private readonly IVendorPracticeIdService _vendorPracticeIdService;
        private readonly IForceResendOfSavePayload _forceResendOfSavePayload;

        public SaveChartUpdateAction(
            IInteliChartWebClient inteliChartWebClient,
            IVendorPracticeIdService vendorPracticeIdService,
            IForceResendOfSavePayload forceResendOfSavePayload,
            IInteliChartLogger logger,
            IIcReviewDateService reviewDateService) : base(inteliChartWebClient, logger, reviewDateService)
        {
            _logger = logger;
            _vendorPracticeIdService = vendorPracticeIdService;
            _inteliChartWebClient = inteliChartWebClient;
            _forceResendOfSavePayload = forceResendOfSavePayload;

            // This is the fixed metadata for the direct Send overload. The payload and message
            // names follow the class name, and the web API directory sits under the Polling
            // category.
            _processorMetaData = new IcProcessorDto
            {
                SendablePayload = nameof(SaveChartUpdateAction),
                WebApiDirectory = "api/Polling/SaveChartUpdateAction",
                MessageName = nameof(SaveChartUpdateAction),
                MessageCategory = "Polling"
            };
        }

        public PayloadContext Send(SaveChartUpdateActionDetails saveChartUpdateActionDetails)
        {
            _logger.Instance().InfoFormat("Send SaveChartUpdateAction START: Action: {0} Type: {1} EntityId: {2}",
                saveChartUpdateActionDetails.Action,
                saveChartUpdateActionDetails.UpdateType,
                saveChartUpdateActionDetails.EntityId
                );

            var payloadContext = CreatePayload(saveChartUpdateActionDetails);
            // SendResult first holds the transport outcome. ProcessPollResult may overwrite it
            // with the parsed response's outcome, and that overwritten value is what the
            // completion log and the caller see.
            payloadContext.SendResult = _inteliChartWebClient.SendPayload(payloadContext);

            // For example, a transport success whose body has Success false ends with SendResult
            // set to Failure.
            if (payloadContext.SendResult == SendResponseResultType.Success)
            {
                ProcessPollResult(payloadContext, saveChartUpdateActionDetails);
            }
            else
            {
                // On transport failure the body is not parsed and no forced resend is requested.
                PollingError(payloadContext);
            }

            _logger.Instance().InfoFormat("Send SaveChartUpdateAction COMPLETE: Action: {0} Type: {1} EntityId: {2} Status: {3}",
                saveChartUpdateActionDetails.Action,
                saveChartUpdateActionDetails.UpdateType,
                saveChartUpdateActionDetails.EntityId,
                payloadContext.SendResult
                );

            return payloadContext;
        }

        /// <summary>
        /// Unlike the other overload, this one builds the payload before the START log, and the
        /// caller's metadata replaces _processorMetaData.
        /// </summary>
        public override PayloadContext Send(IcProcessorDto icProcessorDto, string parameters, bool updateTransactedRow = false)
        {
            // Parameters must be a JSON serialization of SaveChartUpdateActionDetails. Newtonsoft
            // throws a JsonException on malformed text, and nothing here catches it.
            var saveChartUpdateActionDetails = JsonConvert.DeserializeObject<SaveChartUpdateActionDetails>(parameters);
            var payloadContext = CreatePayload(icProcessorDto, saveChartUpdateActionDetails);

            _logger.Instance().InfoFormat("Send SaveChartUpdateAction START: Action: {0} Type: {1} EntityId: {2}",
                saveChartUpdateActionDetails.Action,
                saveChartUpdateActionDetails.UpdateType,
                saveChartUpdateActionDetails.EntityId
            );

            payloadContext.SendResult = _inteliChartWebClient.SendPayload(payloadContext);

            if (payloadContext.SendResult == SendResponseResultType.Success)
            {
                ProcessPollResult(payloadContext, saveChartUpdateActionDetails);
            }
            else
            {
                PollingError(payloadContext);
            }

            _logger.Instance().InfoFormat("Send SaveChartUpdateAction COMPLETE: Action: {0} Type: {1} EntityId: {2} Status: {3}",
                saveChartUpdateActionDetails.Action,
                saveChartUpdateActionDetails.UpdateType,
                saveChartUpdateActionDetails.EntityId,
                payloadContext.SendResult
            );

            return payloadContext;
        }

        /// <summary>
        /// The entity id travels as an already-encrypted value. Both enums are sent as their
        /// integer values, so renumbering their members changes what the endpoint receives.
        /// </summary>
        private PayloadContext CreatePayload(SaveChartUpdateActionDetails saveChartUpdateActionDetails)
        {
            var saveChartUpdatePayload = new SaveChartUpdateActionDto
            {
                EntityId = new EntityIdDefinition { EncryptedValue = saveChartUpdateActionDetails.EntityId },
                ChartUpdateEntityType = (int)saveChartUpdateActionDetails.UpdateType,
                ChartUpdateAction = (int)saveChartUpdateActionDetails.Action,
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId()
            };

            // MessageObjectId is Guid.Empty on every chart update payload built here.
            var payloadContext = new PayloadContext(_processorMetaData)
            {
                MessageObjectId = Guid.Empty,
                DiagnosticMessage = CreateDiagnosticMessage(saveChartUpdateActionDetails),
                Payload = saveChartUpdatePayload
            };

            return payloadContext;
        }

        /// <summary>
        /// This matches the other CreatePayload except that the metadata comes from the caller
        /// instead of the constructor.
        /// </summary>
        private PayloadContext CreatePayload(IcProcessorDto icProcessorDto, SaveChartUpdateActionDetails saveChartUpdateActionDetails)
        {
            var saveChartUpdatePayload = new SaveChartUpdateActionDto
            {
                EntityId = new EntityIdDefinition { EncryptedValue = saveChartUpdateActionDetails.EntityId },
                ChartUpdateEntityType = (int)saveChartUpdateActionDetails.UpdateType,
                ChartUpdateAction = (int)saveChartUpdateActionDetails.Action,
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId()
            };

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = Guid.Empty,
                DiagnosticMessage = CreateDiagnosticMessage(saveChartUpdateActionDetails),
                Payload = saveChartUpdatePayload
            };

            return payloadContext;
        }

        private void ProcessPollResult(
            PayloadContext payloadContext,
            SaveChartUpdateActionDetails saveChartUpdateActionDetails)
        {
            // JSON errors never escape from here, because DeserializeResponse turns them into an
            // unsuccessful response.
            var saveChartUpdateActionResponse = DeserializeResponse(payloadContext);

            if (saveChartUpdateActionResponse.Success)
            {
                payloadContext.SendResult = SendResponseResultType.Success;
                LogSaveChartUpdateActionSent(saveChartUpdateActionDetails);
            }
            else
            {
                _logger.Instance().Error($"Send SaveChartUpdateAction Response Error, ErrorMessage: {saveChartUpdateActionResponse.ErrorMessage}" +
                    $" EntityId: {saveChartUpdateActionDetails.EntityId} " +
                    $"SendResult: {payloadContext.SendResult} RawReturn: {payloadContext.RawReturn}");
                payloadContext.SendResult = SendResponseResultType.Failure;
            }

            // The forced resend runs whether the parsed response reported success or failure.
            _forceResendOfSavePayload.ForceResend(saveChartUpdateActionDetails);
        }

        private SaveChartUpdateActionResponse DeserializeResponse(PayloadContext payloadContext)
        {
            try
            {
                // A body that deserializes to null, such as the JSON literal null, becomes an
                // unsuccessful response with an empty-response message.
                return JsonConvert.DeserializeObject<SaveChartUpdateActionResponse>(payloadContext.RawReturn)
                    ?? new SaveChartUpdateActionResponse { ErrorMessage = "SaveChartUpdateActionResponse Empty Response", Success = false };
            }
            catch (Exception exception)
            when (exception is ArgumentException || exception is JsonException)
            {
                _logger.Instance().Error("SaveChartUpdateActionResponse DeserializeObject Error", exception);
                return new SaveChartUpdateActionResponse { ErrorMessage = "SaveChartUpdateActionResponse DeserializeObject Error", Success = false };
            }
        }
        
        /// <summary>
        /// This logs the status code, the raw sent text and the raw reply, and leaves SendResult as
        /// the web client set it.
        /// </summary>
        private void PollingError(PayloadContext payloadContext)
        {
            _logger.Instance().Error(string.Format("Send SaveChartUpdateAction Request Error, HttpStatusCode {0} RawSend {1} RawReturn: {2}",
                payloadContext.StatusCode,
                payloadContext.RawSend,
                payloadContext.RawReturn));
        }

        /// <summary>
        /// The diagnostic details are serialized to JSON. For example, with Action Add the text
        /// reads "SaveChartUpdateAction Add", then the update type, "Details", the JSON, and
        /// "EncryptedValue" followed by the entity id.
        /// </summary>
        private static string CreateDiagnosticMessage(SaveChartUpdateActionDetails saveChartUpdateActionDetails)
        {
            var diagnosticDetails = JsonConvert.SerializeObject(saveChartUpdateActionDetails.DiagnosticDetails);

            return $"SaveChartUpdateAction {saveChartUpdateActionDetails.Action} {saveChartUpdateActionDetails.UpdateType} " +
                $"Details {diagnosticDetails} " +
                $"EncryptedValue {saveChartUpdateActionDetails.EntityId}";
        }

        private void LogSaveChartUpdateActionSent(SaveChartUpdateActionDetails saveChartUpdateActionDetails)
        {
            // Add and Delete log only the diagnostic details, and every other action also logs
            // UpdateContent.
            if (saveChartUpdateActionDetails.Action == ChartUpdateAction.Add || saveChartUpdateActionDetails.Action == ChartUpdateAction.Delete)
            {
                _logger.Instance().InfoFormat("SaveChartUpdateAction Sent {0}", saveChartUpdateActionDetails.DiagnosticDetails);
            }
            else
            {
                _logger.Instance().InfoFormat("SaveChartUpdateAction Sent {0} UpdateContent {1}",
                    saveChartUpdateActionDetails.DiagnosticDetails,
                    saveChartUpdateActionDetails.UpdateContent);
            }
        }
    }
}
