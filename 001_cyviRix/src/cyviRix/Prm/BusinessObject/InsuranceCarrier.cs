/*
 * Entity for an insurance carrier. Plain columns go through GetValue/SetValue, and each related
 * row (corporation, electronic payer, account type, reimbursement rule, eligibility payer, claim
 * status payer) is reached through GetRelatedObject/SetRelatedObject keyed by its Uid column name.
 * Where both exist, the object accessor and the Guid property are two views of one column.
 * InsuranceCarrierFactory creates and finds carriers within an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class InsuranceCarrier : EntityObject
    {
        public Corporation Corporation { get { return GetRelatedObject<Corporation>("CorporationUid"); } set { SetRelatedObject("CorporationUid", value); } }
        public Guid CorporationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// ElectronicPayerUid and EligibilityPayerUid have no Guid property in this class, so these
        /// two links are reached only through their object accessors.
        /// </summary>
        public ListElectronicPayer ElectronicPayer { get { return GetRelatedObject<ListElectronicPayer>("ElectronicPayerUid"); } set { SetRelatedObject("ElectronicPayerUid", value); } }
        public NeoDate ICD10Date { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public string OrderDefaults { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListAccountType AccountType { get { return GetRelatedObject<ListAccountType>("AccountTypeUid"); } set { SetRelatedObject("AccountTypeUid", value); } }
        public Guid AccountTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListReimbursementRule ReimbursementRule { get { return GetRelatedObject<ListReimbursementRule>("ReimbursementRuleUid"); } set { SetRelatedObject("ReimbursementRuleUid", value); } }
        public Guid ReimbursementRuleUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListEligibilityPayer EligibilityPayer { get { return GetRelatedObject<ListEligibilityPayer>("EligibilityPayerUid"); } set { SetRelatedObject("EligibilityPayerUid", value); } }

        /// <summary>
        /// Nullable, so a carrier can have no amount-allowed fee schedule; unlike the other Uids,
        /// this one has no object accessor.
        /// </summary>
        public Guid? AmountAllowedFeeScheduleUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public bool EligibleAPCM { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool EligibleCCM_CPO { get { return GetValue<bool>(); } set { SetValue(value); } }

        public Guid ClaimStatusPayerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// A second link into the electronic payer list through its own column, separate from
        /// ElectronicPayer, so the two can point at different payer rows.
        /// </summary>
        public ListElectronicPayer ClaimStatusPayer { get { return GetRelatedObject<ListElectronicPayer>("ClaimStatusPayerUid"); } set { SetRelatedObject("ClaimStatusPayerUid", value); } }
    }

    public class InsuranceCarrierFactory : ObjectFactory<InsuranceCarrier>
    {
        public InsuranceCarrierFactory(ObjectContext context) : base(context) { }
    }
}
