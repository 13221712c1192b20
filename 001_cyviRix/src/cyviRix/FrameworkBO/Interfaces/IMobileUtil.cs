using ApplicationServer.Interfaces;
using FrameworkBO.MobileLogging;
using cyviRix.Framework.Interfaces;
using log4net;
using Neo.Core;
using System.Linq;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Needed methods from MobileUtil
    /// </summary>
    public interface IMobileUtil
    {
        /// <summary>
        /// Gets the friendly statement login URL.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <returns>The friendly statement login URL</returns>
        string GetFriendlyStatementLoginUrl(string clientId);

        /// <summary>
        /// Gets the friendly opt out email URL.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <returns>The friendly opt out url</returns>
        string GetFriendlyOptOutEmailUrl(string clientId);

        /// <summary>
        /// Gets the base portal URL by client.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <returns></returns>
        string GetBasePatientPortalUrl(string clientId);

        /// <summary>
        /// Gets the application server base URL by client.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <returns></returns>
        string GetAppServerBaseUrl(string clientId);

        /// <summary>
        /// Gets the job server web API URL by client.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <returns></returns>
        string GetJobServerWebApiBaseUrl(ObjectContext objectContext);

        /// <summary>
        /// Gets the client id from Registration.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <returns></returns>
        string GetClientId(ObjectContext objectContext);

        /// <summary>
        /// Gets the client ID from the registration info.
        /// </summary>
        /// <param name="registrationInfo">The registration information.</param>
        /// <returns></returns>
        string GetClientIdFromRegistrationInfo(RegistrationInfoDto registrationInfo);

        /// <summary>
        /// Gets the registration information.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="serverRuntimeContext">The server runtime context.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        RegistrationInfoDto GetRegistrationInfo(ILog logger, IServerRuntimeContext serverRuntimeContext, object[] parameters);

        /// <summary>
        /// Gets the test client identifier.
        /// </summary>
        /// <param name="customerNumber">The customer number.</param>
        /// <returns></returns>
        string GetTestClientId(string customerNumber);

        /// <summary>
        /// Returns the full Gateway URL
        /// </summary>
        /// <returns></returns>
        string GetGatewayUrl();

        /// <summary>
        /// Takes the service configuration info from Registration and uses it as necessary
        /// </summary>
        /// <param name="mobileSettings"></param>
        /// <param name="registrationInfoDto"></param>
        /// <param name="logger"></param>
        /// <returns></returns>
        ServiceConfiguration CreateServiceConfiguration(MobileApiSettings mobileSettings, RegistrationInfoDto registrationInfoDto, ILog logger = null, IMobileLog mobileLogger = null);

        /// <summary>
        /// Disables Relaying (if applicable), and sets the port and protocol as needed
        /// </summary>
        /// <param name="configuration">The ServiceConfiguration to standardize</param>
        /// <param name="relaySettingsOverride">Override the relay settings from the Configuration object.</param>
        /// <param name="logger">An optional log writer</param>
        void StandardizeServiceConfiguration(ServiceConfiguration configuration, RelayServerSettings relaySettingsOverride = null,
            ILog logger = null, IMobileLog mobileLogger = null);
    }
}
