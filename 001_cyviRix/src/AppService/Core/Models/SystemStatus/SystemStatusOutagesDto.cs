/*
 * An untyped current outage and a sequence of SystemStatusOutageDto entries; either may be null.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.SystemStatus
{
    public class SystemStatusOutagesDto
    {
        public object CurrentOutage { get; set; }
        public IEnumerable<SystemStatusOutageDto> Outages { get; set; }
    }
}
