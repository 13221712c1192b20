/*
 * A search filter with an optional date range, an optional timespan id, an array of provider ids,
 * a stage version and a billing-provider flag.
 */
using System;

namespace AppService.Core.Models.PromoteInterop
{
    public class PromoteInteropSearchDto
    {
        public bool BillingProviderSelected { get; set; }
        public DateTime? EndDate { get; set; }
        public Guid[] ProviderIds { get; set; }
        public int StageVersion { get; set; }
        public DateTime? StartDate { get; set; }
        public Guid? TimespanId { get; set; }
    }
}
