using System;

namespace FrameworkBO.Util.CreditCard
{
    public class AreConsentAnnualsOnFileResponseType
    {
        public string AreCreditCardsOnFile { get; set; }
        public int NumRecords { get; set; }
        public AreConsentAnnualsOnFileResultResponseType[] Results { get; set; }
    }
}
