/*
 * Checks a user account the same way, but SendOnDemand returns an unnamed tuple, so callers use
 * Item1 and Item2 or deconstruct it.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface ICheckUserAccount
    {
        PayloadContext CreatePayload(IcProcessorDto icProcessorDto, IcAuthenticationUserRequest request);
        (PayloadContext, IcAuthenticationResult) SendOnDemand(IcProcessorDto icProcessorDto, IcAuthenticationUserRequest request);
    }
}
