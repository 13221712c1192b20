/*
 * Input to ConvertIcPaymentTypeToPaymentTypeUid, with explicit values 1 to 16 and no gaps. The
 * default 0 has no member, so an unset value matches no payment type.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    // lined up with InteliChart
    public enum PaymentType
    {
        Amex = 1,
        AutomaticRecurringPayment = 2,
        Cash = 3,
        Debit = 4,
        DinersClub = 5,
        Discover = 6,
        ElectronicCheck = 7,
        JCB = 8,
        MasterCard = 9,
        Other = 10,
        PaperCheck = 11,
        PayPal = 12,
        Visa = 13,
        CreditCard = 14,
        Refund = 15,
        Ach = 16
    }
}
