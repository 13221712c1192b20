/*
 * Wraps a request processor's Send call with start and completion log entries and returns its
 * context unchanged. It always sends with updateTransactedRow set to false.
 */
using System;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class RequestProcessorService : IRequestProcessorService
    {
        protected readonly IInteliChartLogger Logger;

        public RequestProcessorService(IInteliChartLogger logger)
        {
            Logger = logger;
        }

        public PayloadContext Send(IInteliChartRequestProcessor requestProcessor, IcProcessorDto icProcessorDto, string parameters = null)
        {
            Logger.Instance().InfoFormat("RequestProcessorService Payload START: {0}", requestProcessor.InstanceId);
            // The third argument is always false from this service.
            var payloadContext = requestProcessor.Send(icProcessorDto, parameters, false);
            // The null-conditional reads let a null context be logged as Failure with blank counts
            // instead of throwing. The null is still returned to the caller.
            Logger.Instance().InfoFormat("Send Payload COMPLETE: {0} SendResult {1} Messages Created {2} Rejected {3}", requestProcessor.InstanceId, payloadContext?.SendResult ?? SendResponseResultType.Failure,
                payloadContext?.PollingDetails.SuccessIdentifiers.Count, payloadContext?.PollingDetails.FailureIdentifiers.Count);
            return payloadContext;
        }
    }
}
