/*
 * Maps an account linked to a person, a responsible party, a relationship and an eligibility
 * record, with stored balance totals and its list of account periods. GetAccountPeriod picks the
 * period that covers a given date from that list.
 */
using System;
using System.Linq;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Account : EntityObject
    {
        public decimal AccountBalanceAll { get { return GetValue<decimal>(); } set { SetValue(value); } }
        /// <summary>
        /// Holds the periods whose AccountUid equals this account's key.
        /// </summary>
        public IEntityObjectList<AccountPeriod> AccountPeriodAccount { get { return GetRelatedObjects<AccountPeriod>("AccountUid"); } }
        public AccountResponsibleParty AccountResponsibleParty { get { return GetRelatedObject<AccountResponsibleParty>("AccountResponsiblePartyUid"); } set { SetRelatedObject("AccountResponsiblePartyUid", value); } }
        public Guid AccountResponsiblePartyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AccountUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public const string CurrentEntityName = "Account";
        public bool IsMain { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public PatienteRxEligibility PatienteRxEligibility { get { return GetRelatedObject<PatienteRxEligibility>("PatienteRxEligibilityUid"); } set { SetRelatedObject("PatienteRxEligibilityUid", value); } }
        public Guid PatienteRxEligibilityUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public decimal PersonBalanceAll { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        public ListRelationship ResponsiblePartyRelationship { get { return GetRelatedObject<ListRelationship>("ResponsiblePartyRelationshipUid"); } set { SetRelatedObject("ResponsiblePartyRelationshipUid", value); } }
        public Guid ResponsiblePartyRelationshipUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        /// <summary>The account period in effect on the date.</summary>
        public AccountPeriod GetAccountPeriod(DateTime date)
        {
            // Both ends are inclusive and compared as full date and time. If an expiration is
            // stored at midnight, a time later that same day falls outside it; for example, a
            // 09:00 date on the expiration day finds no match. With overlapping periods the first
            // in list order wins, and no match gives null.
            return AccountPeriodAccount.FirstOrDefault(ap => ap.EffectiveDate <= date && date <= ap.ExpirationDate);
        }
    }

    public class AccountFactory : ObjectFactory<Account>
    {
        public AccountFactory(ObjectContext context) : base(context) { }
    }
}
