using System.Collections.Generic;

namespace AppService.Core.Models.SystemStatus
{
    public class SystemStatusOutageDetails
    {
        public List<SystemStatusOutageDetail> Caution { get; set; }
        public List<SystemStatusOutageDetail> Critical { get; set; }
        public SystemStatusOutageType CurrentOutage { get; set; }
        public List<SystemStatusOutageDetail> Restored { get; set; }
    }
}
