using System;

namespace AppService.Core.Models.Configuration
{
    public class UserTileConfigurationDto
    {
        public object Data { get; set; }
        public object Pk { get; set; }
        public string TileConfigurationId { get; set; }
        public Guid UserId { get; set; }
    }
}
