using cyviRix.Framework.CustomAttributes;
using System;

namespace cyviRix.FrameworkBO.Interfaces.ClientEndpoints
{
    /// <summary>
    /// Defines interface for client proxy to invoke granular commands to the SMS service.
    /// </summary>
    [WcfDependencyInjection]
    public interface ISmsClientEndpoint
    {
        /// <summary>
        /// Activate the SMS service.
        /// </summary>
        /// <returns>True if completed successfully, otherwise false.</returns>
        bool Activate(Guid integrationPartnerUid);

        /// <summary>
        /// Indicates whether the SMS service is licensed or not.
        /// </summary>
        bool IsSMSServiceLicensed();
    }
}
