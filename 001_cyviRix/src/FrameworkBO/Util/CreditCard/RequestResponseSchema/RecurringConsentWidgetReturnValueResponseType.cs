/*
 * Outcome of a recurring-consent widget: approval flag, consent id, masked account, card type and
 * response message.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class RecurringConsentWidgetReturnValueResponseType
    {
        public bool IsApproved { get; set; }
        public int ConsentID { get; set; }
        public string AcctMask { get; set; }
        public string CardType { get; set; }
        public string RespMsg { get; set; }
    }
}
