/*
 * Checks a person's practice account. CreatePayload returns a PayloadContext alone, while
 * SendOnDemand returns it in a named tuple with an IcAuthenticationResult.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface ICheckPersonPracticeAccount
    {
        PayloadContext CreatePayload(IcProcessorDto icProcessorDto, IcAuthenticationPatientRequest request);
        (PayloadContext payloadContext, IcAuthenticationResult result) SendOnDemand(IcProcessorDto icProcessorDto, IcAuthenticationPatientRequest request);
    }
}
