/*
 * Runs an on-demand person-practice account check. The method looks up the processor configuration
 * registered under its own name and sends the request through the injected check client. It
 * returns only the authentication result from the client's tuple reply.
 */
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.Interfaces.InteliChart;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class IcCheckPersonPracticeAccountService : IIcCheckPersonPracticeAccountService
    {
        private readonly ICheckPersonPracticeAccount _checkPersonPracticeAccount;
        private readonly IRequestPayloadConfig _requestPayloadConfig;

        public IcCheckPersonPracticeAccountService(
            ICheckPersonPracticeAccount checkPersonPracticeAccount,
            IRequestPayloadConfig requestPayloadConfig)
        {
            _checkPersonPracticeAccount = checkPersonPracticeAccount;
            _requestPayloadConfig = requestPayloadConfig;
        }

        public IcAuthenticationResult CheckPersonPracticeAccount(IcAuthenticationPatientRequest request)
        {
            // nameof ties the configuration key to the method name, so renaming the method changes
            // which configuration entry is looked up.
            var icProcessorDto = _requestPayloadConfig.GetProcessorConfig(nameof(CheckPersonPracticeAccount));
            
            var result = _checkPersonPracticeAccount.SendOnDemand(icProcessorDto, request);

            return result.Item2;
        }
    }
}
