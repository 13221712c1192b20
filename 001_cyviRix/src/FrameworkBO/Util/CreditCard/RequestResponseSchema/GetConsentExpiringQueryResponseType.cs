/*
 * Wraps ConsentExpiring rows and NumRecords; the count is not taken from the array.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetConsentExpiringQueryResponseType
    {
        public ConsentExpiringResponseType[] ConsentExpiring { get; set; }
        public int NumRecords { get; set; }
    }
}
