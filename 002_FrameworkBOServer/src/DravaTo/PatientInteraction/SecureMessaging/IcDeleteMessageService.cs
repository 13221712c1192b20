/*
 * Deletes a secure message by fetching the "DeleteMessage" processor config and handing it, with
 * the request, to the IDeleteMessage sender. DeleteMessageFromClient runs the same path and
 * returns only the response, as a command result.
 */
using FrameworkBO.Server.Interfaces.InteliChart;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.PatientInteraction.SecureMessaging
{
    public class IcDeleteMessageService : IIcDeleteMessageEndpointService,IIcDeleteMessageService
    {
        private readonly IDeleteMessage _deleteMessage;
        private readonly IRequestPayloadConfig _requestPayloadConfig;

        public IcDeleteMessageService(IDeleteMessage deleteMessage, IRequestPayloadConfig requestPayloadConfig)
        {
            _deleteMessage = deleteMessage;
            _requestPayloadConfig = requestPayloadConfig;
        }

        public AppService.Frameworks.Validation.CommandResult<IcDeleteMessageResponse> DeleteMessageFromClient(IcDeleteMessageRequest request)
        {
                var result = SendOnDemand(request);
                // The payload context in Item1 is dropped, and the response is cast explicitly to
                // the command result type.
                return (AppService.Frameworks.Validation.CommandResult<IcDeleteMessageResponse>)result.Item2;
        }

        public (PayloadContext, IcDeleteMessageResponse) SendOnDemand(IcDeleteMessageRequest request)
        {
            var processorConfig = _requestPayloadConfig.GetProcessorConfig("DeleteMessage");
            return _deleteMessage.SendOnDemand(processorConfig, request);
        }
    }    
}
