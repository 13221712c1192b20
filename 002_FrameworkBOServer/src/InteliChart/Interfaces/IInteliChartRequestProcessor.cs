/*
 * Declares an instance-keyed request processor that turns an IcProcessorDto, plus an optional raw
 * parameters string, into a PayloadContext.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Util.ServiceUtils;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IInteliChartRequestProcessor : IServiceInstanceWithInstanceId
    {
        PayloadContext CreatePayload(IcProcessorDto icProcessorDto);
        PayloadContext CreatePayload(IcProcessorDto icProcessorDto, string parameters);
        /// <summary>
        /// Unlike CreatePayload, parameters is required here, and updateTransactedRow defaults to
        /// false.
        /// </summary>
        PayloadContext Send(IcProcessorDto icProcessorDto, string parameters, bool updateTransactedRow = false);
    }
}
