/*
 * Bundles the AccountHolder, ConsentAnnual, ConsentAnnualStats and EndCustomer records; each
 * reference stays null unless set.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetConsentAnnualFullDetailResponseType
    {
        public AccountHolderDetailResponseType AccountHolder { get; set; }
        public ConsentAnnualResponseType ConsentAnnual { get; set; }
        public ConsentAnnualStatsResponseType ConsentAnnualStats { get; set; }
        public CustomerDetailResponseType EndCustomer { get; set; }
    }
}
