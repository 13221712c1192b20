/*
 * Wraps ConsentRecurring rows with NumRecords, which is set independently of them.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetConsentRecurringQueryResponseType
    {
        public ConsentRecurringResponseType[] ConsentRecurring { get; set; }
        public int NumRecords { get; set; }
    }
}
