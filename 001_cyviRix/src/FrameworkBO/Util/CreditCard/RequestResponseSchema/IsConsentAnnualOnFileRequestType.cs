/*
 * Request naming the responsible party whose annual consent is checked.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class IsConsentAnnualOnFileRequestType
    {
        public string AccountResponsiblePartyUid { get; set; }
    }
}
