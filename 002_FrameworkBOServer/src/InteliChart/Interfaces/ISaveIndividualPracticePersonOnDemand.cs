/*
 * Same shape as ISaveIndividualPersonOnDemand, but with practice-person types: a typed request
 * builds the PayloadContext, while SendOnDemand takes a raw parameters string and returns the
 * context with a typed response.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface ISaveIndividualPracticePersonOnDemand
    {
        PayloadContext CreatePayload(IcProcessorDto icProcessorDto, IcSaveIndividualPracticePersonOnDemandRequest request);
        (PayloadContext payloadContext, IcSaveIndividualPracticePersonOnDemandResult sendMessageResponse) SendOnDemand(IcProcessorDto icProcessorDto, string parameters);
    }
}
