/*
 * One superbill at checkout: superbill, batch and status ids, status name, an integer provider
 * status id, claiming and ReferingProviderName names, external id, notes, and whether the visit is
 * completed.
 */
using System;

namespace AppService.Core.Models.FND.VisitCheckout
{
    public class FndCheckoutSuperbillDto
    {
        public Guid BatchId { get; set; }
        public string ClaimingProviderName { get; set; }
        public string ExternalID { get; set; }
        public string Notes { get; set; }
        public int ProviderSuperbillStatusId { get; set; }
        public string ReferingProviderName { get; set; }
        public Guid SuperbillId { get; set; }
        public Guid SuperbillStatusId { get; set; }
        public string SuperbillStatusName { get; set; }
        public bool VisitCompleted { get; set; }
    }
}
