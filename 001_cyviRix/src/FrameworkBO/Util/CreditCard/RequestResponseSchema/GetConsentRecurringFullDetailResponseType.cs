/*
 * Bundles AccountHolder, ConsentRecurring and EndCustomer; unlike the annual version, it has no
 * statistics record.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetConsentRecurringFullDetailResponseType
    {
        public AccountHolderDetailResponseType AccountHolder { get; set; }
        public ConsentRecurringResponseType ConsentRecurring { get; set; }
        public CustomerDetailResponseType EndCustomer { get; set; }
    }
}
