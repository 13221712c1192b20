/*
 * Resolves the polling processor for a payload name. The string overload first looks the name up
 * in the polling configuration. The DTO overload then finds the registered processor by the DTO's
 * SendablePayload.
 */
using System.Linq;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Util.ServiceUtils;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    public class InteliChartPollingProcessorFactory : IInteliChartPollingProcessorFactory
    {
        private readonly ServiceInstanceCollectionWithInstanceId<IInteliChartPollingProcessor> _instances;
        private readonly IPollingConfig _pollingConfig;

        public InteliChartPollingProcessorFactory(IPollingConfig pollingConfig, ServiceInstanceCollectionWithInstanceId<IInteliChartPollingProcessor> instances)
        {
            _pollingConfig = pollingConfig;
            _instances = instances;
        }

        public IInteliChartPollingProcessor GetInstance(IcProcessorDto processorDto)
        {
            // A payload with no registered processor counts as a programming error and throws
            // DeveloperException instead of returning null.
            var instance = _instances.Find(processorDto.SendablePayload);
            if (instance != null)
            {
                return instance;
            }
            throw new DeveloperException("Unable to find instance of IInteliChartPollingProcessor " + processorDto.SendablePayload + " class'.");
        }

        public (IInteliChartPollingProcessor processor, IcProcessorDto processorDto) GetInstance(string sendablePayload, bool includeInactive = false)
        {
            // SingleOrDefault throws InvalidOperationException if two configured processors share
            // a SendablePayload. When none matches it yields null, and the method returns (null,
            // null) without throwing.
            var processorDto = _pollingConfig.GetProcessorList(false, includeInactive).SingleOrDefault(x => x.SendablePayload == sendablePayload);
            if (processorDto == null)
            {
                return (null, null);
            }
            return (GetInstance(processorDto), processorDto);
        }
    }
}
