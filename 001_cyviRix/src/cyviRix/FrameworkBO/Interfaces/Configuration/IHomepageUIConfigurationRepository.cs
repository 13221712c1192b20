using AppService.Core.Models.Configuration;
using AppService.Frameworks.Validation;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Configuration
{
    /// <summary>
    /// The repository interface for the homepage UI service to allow for saving and getting different homepage UI configs.
    /// </summary>
    public interface IHomepageUIConfigurationRepository
    {
        /// <summary>
        /// Saves the homepage configuration and returns the stored result.
        /// </summary>
        CommandResult<HomepageUIConfigurationDto> Save(HomepageUIConfigurationDto hpUiConfig);
        /// <summary>
        /// Gets the homepage configuration by its group config ID.
        /// </summary>
        CommandResult<HomepageUIConfigurationDto> Get(Guid groupUiConfigId);
        /// <summary>
        /// Updates the user configuration from the given group config and returns a Guid.
        /// </summary>
        CommandResult<Guid> UpdateUserConfig(Guid groupUiConfigId);
        /// <summary>
        /// Checks whether the given configuration name is valid.
        /// </summary>
        CommandResult<bool> IsValidName(string configName);
    }
}
