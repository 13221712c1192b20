/*
 * Sends a message to a patient on demand. It looks up the processor configuration named
 * "SendMessageToPatient" and passes it, together with the request, to the send-message component.
 * SendOnDemand returns both the payload context and the response, while
 * SendMessageToPatientFromClient keeps only the response.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class IcSendMessageToPatientService : FrameworkBO.Server.Interfaces.InteliChart.IIcSendMessageToPatientEndpointService, IIcSendMessageToPatientService
    {
        private readonly ISendMessageToPatient _sendMessageToPatient;
        private readonly IRequestPayloadConfig _requestPayloadConfig;

        public IcSendMessageToPatientService(ISendMessageToPatient sendMessageToPatient, IRequestPayloadConfig requestPayloadConfig)
        {
            _sendMessageToPatient = sendMessageToPatient;
            _requestPayloadConfig = requestPayloadConfig;
        }

        public CommandResult<IcSendMessageToPatientResponse> SendMessageToPatientFromClient(IcSendMessageToPatientRequest request)
        {
            // The payload context from the tuple is dropped, and the response is explicitly cast
            // to the command result type this endpoint returns.
            return (CommandResult<IcSendMessageToPatientResponse>)SendOnDemand(request).response;
        }
        public (PayloadContext payloadContext, IcSendMessageToPatientResponse response) SendOnDemand(IcSendMessageToPatientRequest request)
        {
            // The configuration is fetched on every call by this literal name, which must match a
            // configured processor.
            var icProcessorDto = _requestPayloadConfig.GetProcessorConfig("SendMessageToPatient");
            return _sendMessageToPatient.SendOnDemand(icProcessorDto, request);
        }
    }
}
