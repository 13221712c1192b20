/*
 * Sets billing and rendering providers for a visit; all three ids are nullable.
 */
using System;

namespace AppService.Core.Models.FND.IncompleteVisits
{
    public class VisitUpdateProviderDto
    {
        public Guid? BillingProviderId { get; set; }
        public Guid? RenderingProviderId { get; set; }
        public Guid? VisitId { get; set; }
    }
}
