/*
 * Resolves which registered request processor handles a given sendable payload name. The string
 * overload first looks up the configured processor entry for the name, then resolves the instance
 * for that entry. The entry's SendablePayload is the key into the injected instance collection.
 */
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using System.Linq;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class InteliChartRequestProcessorFactory : IInteliChartRequestProcessorFactory
    {
        private readonly ServiceInstanceCollectionWithInstanceId<IInteliChartRequestProcessor> _instances;
        private readonly IRequestPayloadConfig _requestPayloadConfig;

        public InteliChartRequestProcessorFactory(
            ServiceInstanceCollectionWithInstanceId<IInteliChartRequestProcessor> instances,
            IRequestPayloadConfig requestPayloadConfig)
        {
            _instances = instances;
            _requestPayloadConfig = requestPayloadConfig;
        }

        /// <summary>
        /// Looks up the instance keyed by the entry's SendablePayload and throws DeveloperException
        /// when none is registered, so a non-null entry never yields a null processor.
        /// </summary>
        public IInteliChartRequestProcessor GetInstance(IcProcessorDto processorDto)
        {
            IInteliChartRequestProcessor result = _instances.Find(processorDto.SendablePayload);

            return result ?? throw new DeveloperException("Unable to find instance of IInteliChartRequestProcessor " + processorDto.SendablePayload + " class.");
        }

        /// <summary>
        /// Returns (null, null) when no configured entry matches the name. SingleOrDefault throws
        /// if several entries share the same name.
        /// </summary>
        public (IInteliChartRequestProcessor, IcProcessorDto) GetInstance(string sendablePayload)
        {
            IcProcessorDto requestProcessor = _requestPayloadConfig
                .GetProcessorList()
                .SingleOrDefault(x => x.SendablePayload == sendablePayload);

            return requestProcessor == null ? (null, null) : (GetInstance(requestProcessor), requestProcessor);
        }
    }
}
