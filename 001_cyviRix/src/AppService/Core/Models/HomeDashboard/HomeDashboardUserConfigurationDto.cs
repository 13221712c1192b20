using System;

namespace AppService.Core.Models.HomeDashboard
{
    public class HomeDashboardUserConfigurationDto
    {
        public object Data { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public object Pk { get; set; }
        public Guid TileInstanceId { get; set; }
        public Guid TileTypeId { get; set; }
        public object UserDefined { get; set; }
        public Guid UserId { get; set; }
        public bool isPrimaryControl { get; set; }
    }
}
