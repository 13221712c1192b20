/*
 * Builds an account-authentication payload from processor and authentication data. Send takes the
 * same inputs and also returns a PayloadContext.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IAuthenticateAccount
    {
        PayloadContext CreatePayload(IcProcessorDto icProcessorDto, IcPatientAccountAuthenticationDto authenticationDto);
        PayloadContext Send(IcProcessorDto processorDto, IcPatientAccountAuthenticationDto authenticationDto);
    }
}
