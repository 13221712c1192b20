using System;

namespace AppService.Core.Models.HomeDashboard.ProviderEAndM
{
    public class ProviderEAndMRequest
    {
        public DateTime EndDate { get; set; }
        public object ProviderIds { get; set; }
        public DateTime StartDate { get; set; }
        public Guid TimespanId { get; set; }
    }
}
