/*
 * Links a tile configuration to its UI configuration and tile type, and carries the tile's
 * settings as a string in Data.
 */
using System;

namespace AppService.Core.Models.Configuration
{
    public class TileConfigurationDto
    {
        public string Data { get; set; }
        public string TileConfigurationId { get; set; }
        public Guid TileTypeId { get; set; }
        public string UIConfigurationId { get; set; }
    }
}
