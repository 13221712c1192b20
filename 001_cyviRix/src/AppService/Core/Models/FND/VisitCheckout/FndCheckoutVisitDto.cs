namespace AppService.Core.Models.FND.VisitCheckout
{
    public class FndCheckoutVisitDto
    {
        public object billingPanelDto { get; set; }
        public object visitDetailDto { get; set; }
    }
}
