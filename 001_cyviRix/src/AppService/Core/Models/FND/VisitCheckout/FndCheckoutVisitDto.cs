/*
 * Combines checkout billing panel data with visit detail data in one object.
 */
namespace AppService.Core.Models.FND.VisitCheckout
{
    public class FndCheckoutVisitDto
    {
        public FndCheckoutBillingPanelDto billingPanelDto { get; set; }
        public FndCheckoutVisitDetailDto visitDetailDto { get; set; }
    }
}
