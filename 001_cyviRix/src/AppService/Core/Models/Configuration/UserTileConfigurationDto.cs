/*
 * Ties a tile configuration id to one user's Guid and holds that user's tile settings string in
 * Data.
 */
using System;

namespace AppService.Core.Models.Configuration
{
    public class UserTileConfigurationDto
    {
        public string Data { get; set; }
        public Guid Pk { get; set; }
        public string TileConfigurationId { get; set; }
        public Guid UserId { get; set; }
    }
}
