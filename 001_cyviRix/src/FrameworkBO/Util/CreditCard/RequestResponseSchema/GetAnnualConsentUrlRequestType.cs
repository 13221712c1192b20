/*
 * Sends an AccountResponsiblePartyUid together with a CreditCardNote string.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetAnnualConsentUrlRequestType
    {
        public string AccountResponsiblePartyUid { get; set; }
        public string CreditCardNote { get; set; }
    }
}
