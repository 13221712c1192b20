/*
 * Builds the payload that asks InteliChart to delete a secure message. The internal message id
 * tags the payload context and its transacted identifier. The request body carries the external
 * message id as an EncryptedMessageId. Only the payload and its diagnostic text are produced here;
 * nothing is sent.
 */
using AutoMapper.Configuration;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace FrameworkBO.Server.InteliChart.PatientInteraction.SecureMessaging
{
	public class IcDeleteMessagePayloadCreator : IIcDeleteMessagePayloadCreator
	{
		private readonly IIcPatientPortalMessageLookup _portalMessageLookup;
		private readonly IVendorPracticeIdService _vendorPracticeIdService;
		private readonly IIcMessageLookupService _messageLookupService;
		private readonly IInteliChartLogger _logger;

		public IcDeleteMessagePayloadCreator(IVendorPracticeIdService vendorPracticeIdService
											, IIcPatientPortalMessageLookup portalMessageLookup
											, IIcMessageLookupService messageLookupService
                                            , IInteliChartLogger logger)
		{
			_vendorPracticeIdService = vendorPracticeIdService;
			_portalMessageLookup = portalMessageLookup;
			_logger = logger;
			_messageLookupService = messageLookupService;
		}

		public PayloadContext CreatePayload(IcProcessorDto icProcessorDto, IcDeleteMessageRequest request)
		{
			var payload = new PayloadContext(icProcessorDto)
			{
				MessageObjectId = request.MessageId,
				DiagnosticMessage = CreateDiagnosticMessage(icProcessorDto, request)
			};
			
			// The external id is placed into EncryptedValue as given; no encryption or lookup
			// happens here.
			var deleteMessageRequest = new DeleteMessageRequestDto
			{
				MessageId = new EncryptedMessageId
				{
					EncryptedValue = request.ExternalMessageId
				}
			};

			payload.Payload = deleteMessageRequest;
			// Records the payload's message name, the table name Message and the internal
			// MessageId as this payload's transacted identifier.
			payload.AddTransactedIdentifier(payload.MessageName, "Message", request.MessageId);
			return payload;
		}

		private string CreateDiagnosticMessage(IcProcessorDto icProcessorDto, IcDeleteMessageRequest request)
		{
			// Example: a processor message name N and a message id G give the text N for MessageId
			// G.
			return $"{icProcessorDto.MessageName} for MessageId {request.MessageId}";
		}
	}
}
