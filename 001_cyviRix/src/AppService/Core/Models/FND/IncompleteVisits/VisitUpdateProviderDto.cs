using System;

namespace AppService.Core.Models.FND.IncompleteVisits
{
    public class VisitUpdateProviderDto
    {
        public string BillingProviderId { get; set; }
        public string RenderingProviderId { get; set; }
        public Guid? VisitId { get; set; }
    }
}
