/*
 * Builds the outbound payload for sending a portal message to patients. It starts a PayloadContext
 * tagged with the message id, then loads the message through the portal lookup, which may fill in
 * and save outbound details first. It then maps the message to a SendMessageToPatientRequest. If
 * the message cannot be loaded, it logs an error and returns the context with no Payload and the
 * error text in RawReturn. On success, it registers the message id as a transacted identifier
 * under the processor's message name.
 */
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using System;
using System.Linq;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class SendMessageToPatientPayloadCreator : ISendMessageToPatientPayloadCreator
    {
        private readonly IIcPatientPortalMessageLookup _portalMessageLookup;
        private readonly IVendorPracticeIdService _vendorPracticeIdService;
        private readonly IInteliChartLogger _logger;

        public SendMessageToPatientPayloadCreator(IVendorPracticeIdService vendorPracticeIdService, IIcPatientPortalMessageLookup portalMessageLookup, IInteliChartLogger logger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
            _portalMessageLookup = portalMessageLookup;
            _logger = logger;
        }

        public PayloadContext CreatePayload(IcProcessorDto icProcessorDto, IcSendMessageToPatientRequest request)
        {
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = request.MessageId,
                DiagnosticMessage = CreateDiagnosticMessage(icProcessorDto, request)
            };
            // The lookup returns null for an empty id, a missing message or missing survey XML,
            // and all three are reported as "message not found".
            var (messageToSend, error) = GetMessageToSend(icProcessorDto, request.MessageId);

            if (messageToSend == null)
            {
                payloadContext.RawReturn = error;
                return payloadContext;
            }

            payloadContext.Payload = new SendMessageToPatientRequest
            {
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                VendorMessageId = request.MessageId.ToString(),
                VendorUserId = messageToSend.From?.FromUid.ToString(),
                ToVendorPersonIdList = GetDestinations(messageToSend),
                Subject = messageToSend.MessageHeader?.Text,
                Body = messageToSend.MessageBody?.Text,
                IsViewableByPatientOnly = false,
                IsClinicallyRelevant = false,
                ReplyMessageId = new IcSendMessageToPatientRequestReplyMessageId
                {
                    EncryptedValue = messageToSend.MessageDetail.ParentEncryptedValue
                }
            };
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Message", request.MessageId);
            return payloadContext;
        }

        /// <summary>
        /// Each recipient's ToUid becomes a lowercase string, keeping the order of ToList; two
        /// recipients give a two-element array.
        /// </summary>
        private string[] GetDestinations(IcPatientPortalMessageDto messageToSend)
        {
            return messageToSend.ToList.Select(destination => destination.ToUid.ToString().ToLower()).ToArray();
        }

        private (IcPatientPortalMessageDto patientPortalMessageDto, string error) GetMessageToSend(IcProcessorDto icProcessorDto, Guid messageId)
        {
            var messageToSend = _portalMessageLookup.GetPatientPortalMessageToSend(messageId);
            if (messageToSend != null)
            {
                return (messageToSend, null);
            }

            var error = $"{icProcessorDto.MessageName} unable to create Send Payload for MessageId {messageId}, message not found.";
            _logger.Instance().ErrorFormat(error);
            return (null, error);
        }

        /// <summary>
        /// Produces text such as "&lt;MessageName&gt; for MessageId &lt;guid&gt;" for diagnostics.
        /// </summary>
        private string CreateDiagnosticMessage(IcProcessorDto icProcessorDto, IcSendMessageToPatientRequest request)
        {
            return $"{icProcessorDto.MessageName} for MessageId {request.MessageId}";
        }
    }
}
