/*
 * Two explicit values, 1 and 2; the default 0 has no member.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public enum VendorPaymentType
    {
        Previsit = 1,
        Balance = 2
    }
}
