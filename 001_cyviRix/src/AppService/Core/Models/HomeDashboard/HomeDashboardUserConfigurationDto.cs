/*
 * One saved dashboard tile setting for a user: tile instance and type Guids, a data string, a
 * modified date, a user-defined flag and a primary-control flag.
 */
using System;

namespace AppService.Core.Models.HomeDashboard
{
    public class HomeDashboardUserConfigurationDto
    {
        public string Data { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public Guid Pk { get; set; }
        public Guid TileInstanceId { get; set; }
        public Guid TileTypeId { get; set; }
        public bool UserDefined { get; set; }
        public Guid UserId { get; set; }
        public bool isPrimaryControl { get; set; }
    }
}
