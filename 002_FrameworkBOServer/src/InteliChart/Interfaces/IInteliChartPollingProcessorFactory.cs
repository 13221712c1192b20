/*
 * Resolves a polling processor from an IcProcessorDto, or from a payload-name string, where the
 * tuple also returns the matching IcProcessorDto.
 */
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IInteliChartPollingProcessorFactory
    {
        IInteliChartPollingProcessor GetInstance(IcProcessorDto payloadId);
        (IInteliChartPollingProcessor processor, IcProcessorDto processorDto) GetInstance(string sendablePayload, bool includeInactive = false);
    }
}
