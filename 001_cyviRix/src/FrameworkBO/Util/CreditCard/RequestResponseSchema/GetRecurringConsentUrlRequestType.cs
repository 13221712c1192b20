/*
 * Request for a recurring-consent URL for one responsible party, with a card note.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetRecurringConsentUrlRequestType
    {
        public string AccountResponsiblePartyUid { get; set; }
        public string CreditCardNote { get; set; }
    }
}
