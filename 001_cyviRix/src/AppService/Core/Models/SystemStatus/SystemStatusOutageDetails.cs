using System.Collections.Generic;

namespace AppService.Core.Models.SystemStatus
{
    /// <summary>
    /// The outage notices by kind; each list starts empty, as the status service maps all three (the default status
    /// fills only Restored).
    /// </summary>
    public class SystemStatusOutageDetails
    {
        public List<SystemStatusOutageDetail> Caution { get; set; } = new List<SystemStatusOutageDetail>();
        public List<SystemStatusOutageDetail> Critical { get; set; } = new List<SystemStatusOutageDetail>();
        public SystemStatusOutageType CurrentOutage { get; set; }
        public List<SystemStatusOutageDetail> Restored { get; set; } = new List<SystemStatusOutageDetail>();
    }
}
