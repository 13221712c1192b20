/*
 * Request for chart data: provider Guids, a timespan Guid, and optional start and end dates that
 * stay null when not given.
 */
using System;

namespace AppService.Core.Models.HomeDashboard.ProviderEAndM
{
    public class ProviderEAndMRequest
    {
        public DateTime? EndDate { get; set; }
        public System.Collections.Generic.List<Guid> ProviderIds { get; set; }
        public DateTime? StartDate { get; set; }
        public Guid TimespanId { get; set; }
    }
}
