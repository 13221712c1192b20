/*
 * Wraps a ConsentAnnual array beside NumRecords; the two are set independently.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetConsentAnnualQueryResponseType
    {
        public ConsentAnnualResponseType[] ConsentAnnual { get; set; }
        public int NumRecords { get; set; }
    }
}
