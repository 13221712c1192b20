/*
 * CreatePayload builds a PayloadContext from a typed request. SendOnDemand instead takes a raw
 * parameters string and returns both the context and a typed result as a tuple.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface ISaveIndividualPersonOnDemand
    {
        PayloadContext CreatePayload(IcProcessorDto icProcessorDto, IcSaveIndividualPersonOnDemandRequest request);
        (PayloadContext context, IcSaveIndividualPersonOnDemandResult result) SendOnDemand(IcProcessorDto icProcessorDto, string parameters);
    }
}
