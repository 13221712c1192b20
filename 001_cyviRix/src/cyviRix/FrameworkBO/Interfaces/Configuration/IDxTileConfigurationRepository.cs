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
    public interface IDxTileConfigurationRepository
    {
        /// <summary>
        /// Gets the specified configs given the list of tile config IDs.
        /// </summary>
        /// <param name="configIds">The list of tile config IDs to get.</param>
        /// <returns>List of IDxTileConfiguraiton objects for the given IDs.</returns>
        CommandResult<IList<DxTileConfigurationDto>> GetConfigs(IEnumerable<Guid> configIds);
        /// <summary>
        /// Returns every saved dx tile configuration, not filtered by ID.
        /// </summary>
        CommandResult<IList<DxTileConfigurationDto>> GetAllConfigs();
        /// <summary>
        /// Saves the given configuration and returns the saved version, which callers should use in
        /// place of the input.
        /// </summary>
        CommandResult<DxTileConfigurationDto> SaveConfig(DxTileConfigurationDto configDto);
    }
}
