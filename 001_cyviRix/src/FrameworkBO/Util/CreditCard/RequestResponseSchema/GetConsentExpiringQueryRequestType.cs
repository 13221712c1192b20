/*
 * One int filter, NumberOfDaysRemaining, which reads as 0 when unset.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetConsentExpiringQueryRequestType
    {
        public int NumberOfDaysRemaining { get; set; }
    }
}
