/*
 * Sends through a request processor passed in by the caller, for one IcProcessorDto with optional
 * parameters, and returns the PayloadContext.
 */
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IRequestProcessorService
    {
        PayloadContext Send(IInteliChartRequestProcessor requestProcessor, IcProcessorDto icProcessorDto, string parameters = null);
    }
}
