/*
 * Keys a tile configuration by Guid, with its name, its instance id, and observation item ids held
 * as an untyped object.
 */
using System;

namespace AppService.Core.Models.Configuration
{
    public class DxTileConfigurationDto
    {
        public string InstanceId { get; set; }
        public string Name { get; set; }
        public Guid Pk { get; set; }
        public object observationItemIds { get; set; }
    }
}
