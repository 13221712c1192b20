using AppService.Core.Models.Configuration;
using Neo.Core;
using AppService.Frameworks.Validation;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.Configuration
{
    /// <summary>
    /// The repository interface for the dxTileManager service to allow for saving and getting different dx tile configs.
    /// </summary>
    public interface IDxTileConfigurationService
    {
        /// <summary>
        /// Gets the specified configs given the list of tile config IDs.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="configIds">The list of tile config IDs to get.</param>
        /// <returns>List of IDxTileConfiguraiton objects for the given IDs.</returns>
        CommandResult<IList<DxTileConfigurationDto>> GetConfigs(ObjectContext objectContext, IEnumerable<Guid> configIds);
        /// <summary>
        /// Returns every dx tile configuration under the given object context.
        /// </summary>
        CommandResult<IList<DxTileConfigurationDto>> GetAllConfigs(ObjectContext objectContext);
        /// <summary>
        /// Saves the configuration under the given object context and returns the saved version
        /// rather than the input instance.
        /// </summary>
        CommandResult<DxTileConfigurationDto> SaveConfig(ObjectContext objectContext, DxTileConfigurationDto configDto);
    }
}
