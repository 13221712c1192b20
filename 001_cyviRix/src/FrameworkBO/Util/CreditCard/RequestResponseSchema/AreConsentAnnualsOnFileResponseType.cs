/*
 * Holds a flag, NumRecords and a Results array; nothing here ties NumRecords to the array length.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class AreConsentAnnualsOnFileResponseType
    {
        public bool AreCreditCardsOnFile { get; set; }
        public int NumRecords { get; set; }
        public AreConsentAnnualsOnFileResultResponseType[] Results { get; set; }
    }
}
