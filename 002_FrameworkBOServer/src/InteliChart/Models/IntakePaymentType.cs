/*
 * Input to ConvertIcIntakePaymentTypeToPaymentTypeUid; its values are 1 to 3, and the default 0 is
 * unnamed.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public enum IntakePaymentType
    {
        CreditCard = 1,
        Cash = 2,
        Check = 3
    }
}
