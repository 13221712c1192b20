/*
 * Maps a dated account period between effective and expiration dates, with account type,
 * eligibility fund, fund type, region and owning account. It also holds the insurance entries
 * attached to the period. Account.GetAccountPeriod chooses among periods by date, and
 * GetPrimaryInsurance picks one entry from this period's list.
 */
using System;
using System.Linq;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AccountPeriod : EntityObject
    {
        /// <summary>
        /// Holds the entries whose AccountPeriodUid equals this period's key.
        /// </summary>
        public IEntityObjectList<AccountInsurance> AccountInsuranceAccountPeriod { get { return GetRelatedObjects<AccountInsurance>("AccountPeriodUid"); } }
        public Guid AccountPeriodUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListAccountType AccountType { get { return GetRelatedObject<ListAccountType>("AccountTypeUid"); } set { SetRelatedObject("AccountTypeUid", value); } }
        public Guid AccountTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime EffectiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public ListEligibilityFund EligibilityFund { get { return GetRelatedObject<ListEligibilityFund>("EligibilityFundUid"); } set { SetRelatedObject("EligibilityFundUid", value); } }
        public Guid EligibilityFundUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime ExpirationDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public ListFundType FundType { get { return GetRelatedObject<ListFundType>("FundTypeUid"); } set { SetRelatedObject("FundTypeUid", value); } }
        public Guid FundTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListRegion Region { get { return GetRelatedObject<ListRegion>("RegionUid"); } set { SetRelatedObject("RegionUid", value); } }
        public Guid RegionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Account Account { get { return GetRelatedObject<Account>("AccountUid"); } set { SetRelatedObject("AccountUid", value); } }
        public Guid AccountUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        /// <summary>The primary insurance of the period (display order 1).</summary>
        public AccountInsurance GetPrimaryInsurance()
        {
            // Matches display order 1 exactly, not the lowest order. A period whose entries are
            // numbered from 2 therefore has no primary and returns null.
            return AccountInsuranceAccountPeriod.FirstOrDefault(ai => ai.DisplayOrder == 1);
        }
    }
}
