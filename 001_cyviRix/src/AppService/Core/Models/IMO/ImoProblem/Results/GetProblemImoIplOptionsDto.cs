/*
 * Option values: provider and filter Guids, a sequence of configuration Guids, and two flags,
 * ConfigShowCleanupBanner and InFND.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.IMO.ImoProblem.Results
{
    public class GetProblemImoIplOptionsDto
    {
        public bool ConfigShowCleanupBanner { get; set; }
        public IEnumerable<Guid> DstConfigIds { get; set; }
        public Guid FilterId { get; set; }
        public bool InFND { get; set; }
        public System.Guid ProviderId { get; set; }
    }
}
