/*
 * Maps an insurance entry within an account period: the person's insurance plan, the relationship
 * to the insured and a display order. It offers navigation to each related object and a factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AccountInsurance : EntityObject
    {
        public Guid AccountInsuranceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public AccountPeriod AccountPeriod { get { return GetRelatedObject<AccountPeriod>("AccountPeriodUid"); } set { SetRelatedObject("AccountPeriodUid", value); } }
        public Guid AccountPeriodUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public const string CurrentEntityName = "AccountInsurance";
        /// <summary>
        /// A value of 1 marks the primary plan for AccountPeriod.GetPrimaryInsurance. If several
        /// entries hold 1, the first in list order is taken.
        /// </summary>
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public PersonInsurancePlan PersonInsurancePlan { get { return GetRelatedObject<PersonInsurancePlan>("PersonInsurancePlanUid"); } set { SetRelatedObject("PersonInsurancePlanUid", value); } }
        public Guid PersonInsurancePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListRelationship Relationship { get { return GetRelatedObject<ListRelationship>("RelationshipUid"); } set { SetRelatedObject("RelationshipUid", value); } }
        public Guid RelationshipUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class AccountInsuranceFactory : ObjectFactory<AccountInsurance>
    {
        public AccountInsuranceFactory(ObjectContext context) : base(context) { }
    }
}
