using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.Interfaces.ClientEndpoints
{
    /// <summary>
    /// Handles interactions between the chart and various SARA services to allow for logging in IC users and portal patients.
    /// </summary>
    [WcfDependencyInjection]
    public interface IIcAuthenticationClientEndpoint
    {
        /// <summary>
        /// Attempts to authenticate an IC user with the given username and password and MFA code.
        /// </summary>
        /// <returns>An IcAuthenticationResult indicating the result of the authentication attempt.</returns>
        IcAuthenticationResult CheckUserAccount(IcAuthenticationUserRequest request);

        /// <summary>
        /// Attempts to authenticate an IC portal patient with the given username and password and MFA code.
        /// </summary>
        /// <returns>An IcAuthenticationResult indicating the result of the authentication attempt.</returns>
        IcAuthenticationResult CheckPersonPracticeAccount(IcAuthenticationPatientRequest request);

        /// <summary>
        /// Attempts to authenticate and check whether a user has active InteliChart accounts.
        /// </summary>
        IcPortalMessageSendAuthenticationResponse CheckUserAndPatientHaveActivePortalAccounts(IcPortalMessageSendAuthenticationRequest request);
    }
}
