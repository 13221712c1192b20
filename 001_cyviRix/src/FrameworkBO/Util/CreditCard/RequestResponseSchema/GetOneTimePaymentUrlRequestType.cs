/*
 * Request for a one-time payment URL: the party billed, the amount and note, and the URL to return
 * to. PaymentAmount is a decimal, so a value left unset reads as zero.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetOneTimePaymentUrlRequestType
    {
        public string AccountResponsiblePartyUid { get; set; }
        public string CreditCardNote { get; set; }
        public decimal PaymentAmount { get; set; }
        public string RedirectURL { get; set; }
    }
}
