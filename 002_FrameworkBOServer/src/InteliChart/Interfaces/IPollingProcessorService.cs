/*
 * Polls through a processor passed in by the caller, for one IcProcessorDto with optional
 * parameters, and returns the PayloadContext.
 */
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IPollingProcessorService
    {
        PayloadContext Poll(IInteliChartPollingProcessor pollingProcessor, IcProcessorDto icProcessorDto, string parameters = null);
    }
}
