/*
 * Translates PaymentType and IntakePaymentType enum values into the payment type Guids held in
 * SystemGuid. Each enum has its own switch, which lists the known values and sends everything else
 * to one fallback, so every input returns a Guid.
 */
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using System;

namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    public class InteliChartPaymentTypeConverter: IInteliChartPaymentTypeConverter
    {
        /// <summary>
        /// The switch compares the enum value directly, so a number cast to PaymentType that
        /// matches no case goes to the default branch.
        /// </summary>
        public Guid ConvertIcPaymentTypeToPaymentTypeUid(PaymentType paymentType)
        {
            switch (paymentType)
            {
                case PaymentType.Amex:
                    return SystemGuid.PaymentTypeAmericanExpress;
                case PaymentType.Cash:
                    return SystemGuid.PaymentTypeCashUid;
                case PaymentType.CreditCard:
                    return SystemGuid.PaymentTypeCreditCard;
                case PaymentType.Debit:
                    return SystemGuid.PaymentTypeDebitCard;
                case PaymentType.DinersClub:
                    return SystemGuid.PaymentTypeDinersClub;
                case PaymentType.Discover:
                    return SystemGuid.PaymentTypeDiscover;
                // Electronic and paper checks map to the same check Guid, so the two cannot be
                // told apart after conversion.
                case PaymentType.ElectronicCheck:
                    return SystemGuid.PaymentTypeCheckUid;
                case PaymentType.MasterCard:
                    return SystemGuid.PaymentTypeMasterCard;
                case PaymentType.PaperCheck:
                    return SystemGuid.PaymentTypeCheckUid;
                case PaymentType.Visa:
                    return SystemGuid.PaymentTypeVisa;
                // Ach has no Guid of its own. It shares the "other" Guid with any value not listed
                // above.
                case PaymentType.Ach:
                default:
                    return SystemGuid.PaymentTypeOther_EKOSUid;
            }
        }

        /// <summary>
        /// This switch covers only three intake values, and credit card doubles as the fallback.
        /// </summary>
        public Guid ConvertIcIntakePaymentTypeToPaymentTypeUid(IntakePaymentType intakePaymentType)
        {
            switch (intakePaymentType)
            {
                case IntakePaymentType.Cash:
                    return SystemGuid.PaymentTypeCashUid;
                case IntakePaymentType.Check:
                    return SystemGuid.PaymentTypeCheckUid;
                // CreditCard and any unlisted intake value, including an undefined number cast to
                // the enum, resolve to credit card.
                case IntakePaymentType.CreditCard: 
                default:
                    return SystemGuid.PaymentTypeCreditCard;
            }

        }
    }
}
