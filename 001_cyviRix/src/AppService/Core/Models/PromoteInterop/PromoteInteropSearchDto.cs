using System;

namespace AppService.Core.Models.PromoteInterop
{
    public class PromoteInteropSearchDto
    {
        public object BillingProviderSelected { get; set; }
        public DateTime EndDate { get; set; }
        public string ProviderIds { get; set; }
        public int StageVersion { get; set; }
        public DateTime StartDate { get; set; }
        public string TimespanId { get; set; }
    }
}
