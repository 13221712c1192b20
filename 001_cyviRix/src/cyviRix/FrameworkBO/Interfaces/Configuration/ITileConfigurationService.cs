using AppService.Core.Models.Configuration;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.Configuration
{
    /// <summary>
    /// The repository interface for the dxTileManager service to allow for saving and getting different dx tile configs.
    /// </summary>
    public interface ITileConfigurationService
    {
        /// <summary>
        /// Fetches the tile configurations for a UI configuration using the local path; userId may
        /// be null.
        /// </summary>
        IEnumerable<TileConfigurationDto> FetchLocalTileConfigurationListForUiConfiguration(ObjectContext oc, Guid uiConfigurationUid, Guid? userId);

        /// <summary>
        /// Fetches the tile configurations for a UI configuration; userId may be null.
        /// </summary>
        IEnumerable<TileConfigurationDto> FetchTileConfigurationListForUiConfiguration(ObjectContext oc, Guid uiConfigurationUid, Guid? userId);

        /// <summary>
        /// Updates the JSON primary key of a tile and returns the updated tile.
        /// </summary>
        TileConfigurationDto UpdateTileJsonPk(TileConfigurationDto tileDto);
    }
}
