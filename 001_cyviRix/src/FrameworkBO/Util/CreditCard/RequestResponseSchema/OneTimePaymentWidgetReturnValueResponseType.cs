/*
 * Outcome of a one-time payment widget: approval flag, transaction id, amount, masked account,
 * card type and response message.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class OneTimePaymentWidgetReturnValueResponseType
    {
        public bool IsApproved { get; set; }
        public int TxID { get; set; }
        public decimal PaymentAmount { get; set; }
        public string AcctMask { get; set; }
        public string CardType { get; set; }
        public string RespMsg { get; set; }
    }
}
