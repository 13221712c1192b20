/*
 * Resolves a request processor from an IcProcessorDto, or from a payload-name string, where the
 * tuple also returns the matching IcProcessorDto.
 */
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IInteliChartRequestProcessorFactory
    {
        IInteliChartRequestProcessor GetInstance(IcProcessorDto processorDto);
        (IInteliChartRequestProcessor RequestProcessor, IcProcessorDto IcProcessorDto) GetInstance(string sendablePayload);
    }
}
