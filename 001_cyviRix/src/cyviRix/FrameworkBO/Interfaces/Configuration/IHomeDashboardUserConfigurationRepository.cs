using AppService.Core.Models.HomeDashboard;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Configuration
{
    /// <summary>
    /// The repository interface for the homedashboard service to allow for saving and getting different 
    /// homedashboard user configs.
    /// </summary>
    public interface IHomeDashboardUserConfigurationRepository
    {
        /// <summary>
        /// Saves changes to an existing user configuration; use Create for a new one.
        /// </summary>
        CommandResult<HomeDashboardUserConfigurationDto> Save(HomeDashboardUserConfigurationDto uiConfig);
        /// <summary>
        /// Creates a new user configuration and returns the stored result.
        /// </summary>
        CommandResult<HomeDashboardUserConfigurationDto> Create(HomeDashboardUserConfigurationDto uiConfig);
        /// <summary>
        /// Gets a configuration by its own ID.
        /// </summary>
        CommandResult<HomeDashboardUserConfigurationDto> Get(Guid id);
        /// <summary>
        /// Gets the configuration for a user, instance and type; isPrimaryControl defaults to true.
        /// </summary>
        CommandResult<HomeDashboardUserConfigurationDto> Get(Guid UserId, Guid InstanceId, Guid TypeId, bool isPrimaryControl = true);
    }
}
