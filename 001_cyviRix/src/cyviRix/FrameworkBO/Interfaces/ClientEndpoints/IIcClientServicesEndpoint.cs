using cyviRix.Framework.CustomAttributes;

namespace cyviRix.FrameworkBO.Interfaces.ClientEndpoints
{
    /// <summary>
    /// Provides a WCF service interface to manage any InteliChart miscellaneous services. This interface defines the available callable functions.
    /// </summary>
    [WcfDependencyInjection]
    public interface IIcClientServicesEndpoint
    {
        /// <summary>
        /// Returns data that indicates whether the latest server check for authentication was successful or not.
        /// </summary>
        /// <returns>Data indicating success/failure of the last authentication call.</returns>
        IcLastAuthenticationStatus IsLastAuthenticationSuccessful();
    }
}
