/*
 * Request carrying a single AccountResponsiblePartyUid string and nothing else.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class AreConsentAnnualsOnFileRequestType
    {
        public string AccountResponsiblePartyUid { get; set; }
    }
}
