using AppService.Core.Models.Users.Settings;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Interfaces for the kdb configuration service.
    /// </summary>
    public interface IKdbConfigService
    {
        /// <summary>
        /// Get kdb configuration.
        /// </summary>
        /// <param name="context">Db context.</param>
        /// <param name="userId">Current user uid.</param>
        /// <param name="renderingProviderId">Rendering provider of the visit.</param>
        /// <param name="billingProviderId">Isurance billing provider. When visit and chart's address provider uid are equal, 
        /// the value is visit.AddressProviderUid. Otherwise it is null or patient insurance address provider of current visit date.</param>
        /// <returns>Kdb configuration dto.</returns>
        KdbConfigurationSettingDto GetKdbConfiguration(ObjectContext context, Guid? userId, Guid? renderingProviderId, Guid? billingProviderId);

        /// <summary>
        /// Takes the same inputs as GetKdbConfiguration but returns only the configuration id, or
        /// null.
        /// </summary>
        Guid? GetKdbConfigId(ObjectContext context, Guid? userId, Guid? renderingProviderId, Guid? billingProviderId);
        /// <summary>
        /// Resolves the configuration from a visit id instead of explicit provider ids.
        /// </summary>
        KdbConfigurationSettingDto GetKdbConfiguration(ObjectContext context, Guid? userId, Guid? visitId);
    }
}
