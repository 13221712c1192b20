/*
 * Runs an on-demand user account check. It fetches the processor configuration keyed by the
 * method's name, sends the request through the injected check client and returns the
 * authentication result held in the tuple's second element.
 */
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.Interfaces.InteliChart;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class IcCheckUserAccountService : IIcCheckUserAccountService
    {
        private readonly ICheckUserAccount _checkUserAccount;
        private readonly IRequestPayloadConfig _requestPayloadConfig;

        public IcCheckUserAccountService(
            ICheckUserAccount checkUserAccount,
            IRequestPayloadConfig requestPayloadConfig)
        {
            _checkUserAccount = checkUserAccount;
            _requestPayloadConfig = requestPayloadConfig;
        }

        public IcAuthenticationResult CheckUserAccount(IcAuthenticationUserRequest request)
        {
            var icProcessorDto = _requestPayloadConfig.GetProcessorConfig(nameof(CheckUserAccount));
            
            var result = _checkUserAccount.SendOnDemand(icProcessorDto, request);

            // Item1 of the client's result is ignored, and callers receive only the authentication
            // result.
            return result.Item2;
        }
    }
}
