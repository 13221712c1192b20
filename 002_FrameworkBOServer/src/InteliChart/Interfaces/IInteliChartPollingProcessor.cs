/*
 * Declares an instance-keyed polling processor. CreatePayload turns an IcProcessorDto, optionally
 * with a raw parameters string, into a PayloadContext, and two void methods take such a context
 * back for the success and error paths.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Util.ServiceUtils;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IInteliChartPollingProcessor : IServiceInstanceWithInstanceId
    {
        /// <summary>
        /// A settable flag on the instance, so its value carries over between calls on the same
        /// object.
        /// </summary>
        bool SendOnce { get; set; }
        PayloadContext CreatePayload(IcProcessorDto icProcessorDto);
        PayloadContext CreatePayload(IcProcessorDto icProcessorDto, string parameters);
        void ProcessSuccessPollResult(PayloadContext payloadContext);
        void PollingRequestError(PayloadContext payloadContext);
    }
}
