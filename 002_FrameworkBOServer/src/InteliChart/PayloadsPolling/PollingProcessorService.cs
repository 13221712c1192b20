using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    /// <summary>
    /// Runs one polling round for a processor: it builds the payload, sends it through the web
    /// client and routes the result back to the processor.
    /// </summary>
    public class PollingProcessorService : IPollingProcessorService
    {
        private readonly IInteliChartWebClient _inteliChartWebClient;
        /// <summary>
        /// Protected so that subclasses overriding Poll can log through the same logger.
        /// </summary>
        protected readonly IInteliChartLogger Logger;

        public PollingProcessorService(IInteliChartWebClient inteliChartWebClient, IInteliChartLogger logger)
        {
            _inteliChartWebClient = inteliChartWebClient;
            Logger = logger;
        }

        public virtual PayloadContext Poll(IInteliChartPollingProcessor pollingProcessor, IcProcessorDto icProcessorDto, string? parameters = null)
        {
            Logger.Instance().InfoFormat("Start poll proccessing payload {0}", pollingProcessor.InstanceId);
            // A null or empty parameters string selects the single-argument CreatePayload
            // overload.
            var payload = string.IsNullOrEmpty(parameters) ? pollingProcessor.CreatePayload(icProcessorDto) : pollingProcessor.CreatePayload(icProcessorDto, parameters);
            // If no payload is created, nothing is sent and null is returned. The finish log then
            // reports Failure and empty counts.
            if (payload != null)
            {
                // Only a Success send result reaches ProcessSuccessPollResult; every other result
                // goes to PollingRequestError.
                payload.SendResult = _inteliChartWebClient.SendPayload(payload, false);
                if (payload.SendResult == SendResponseResultType.Success)
                    pollingProcessor.ProcessSuccessPollResult(payload);
                else
                    pollingProcessor.PollingRequestError(payload);
            }

            Logger.Instance().InfoFormat("Finish poll proccessing payload {0} SendResult {1} Success Count {2} Error Count {3}", pollingProcessor.InstanceId,
                payload?.SendResult ?? SendResponseResultType.Failure, payload?.PollingDetails.SuccessIdentifiers.Count,
                payload?.PollingDetails.FailureIdentifiers.Count);

            return payload;
        }
    }
}
