using AppService.Core.Models.Configuration;
using Neo.Core;
using AppService.Frameworks.Validation;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Configuration
{
    /// <summary>
    /// The service interface for the homepage UI service to allow for saving and getting different homepage UI configs.
    /// </summary>
    public interface IHomepageUIConfigurationService
    {
        /// <summary>
        /// Gets the database value for a homepage config or null if the config doesn't exist in the database.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="configId">The config ID for the config to return.</param>
        /// <param name="userId">The user ID, if applicable.</param>
        CommandResult<HomepageUIConfigurationDto> Get(ObjectContext objectContext, Guid configId, Guid? userId = null);
        /// <summary>
        /// Saves the homepage configuration for the given user and returns the stored result.
        /// </summary>
        CommandResult<HomepageUIConfigurationDto> Save(ObjectContext objectContext, HomepageUIConfigurationDto hpUiConfig, Guid userId);
        /// <summary>
        /// Updates the user configuration from the group config for this user and returns a Guid.
        /// </summary>
        CommandResult<Guid> UpdateUserConfig(ObjectContext objectContext, Guid groupUiConfigId, Guid userId);
        /// <summary>
        /// Checks whether the given configuration name is valid.
        /// </summary>
        CommandResult<bool> IsValidName(ObjectContext oc, string configName);
        /// <summary>
        /// Adds tile configurations to uiConfig in place; useLocalContext defaults to true.
        /// </summary>
        void AddTilesToUiConfigurationDto(ObjectContext oc, UIConfigurationDto uiConfig, Guid? userId, bool useLocalContext = true);
        /// <summary>
        /// Deletes the homepage configuration with the given group config ID.
        /// </summary>
        CommandResult Delete(ObjectContext objectContext, Guid groupUiConfigId);
    }
}
