/*
 * Entity for an insurance plan under a carrier. Scalar columns use the EntityObject value store.
 * Address and the four phones are stored as XML strings: Address.Of and Phone.Of turn them into
 * objects on read, and XmlOf turns them back on write. Related rows go through their Uid column
 * names, and the inverse ChcInsurancePlan is the row whose InsurancePlanUid points here.
 * GetNetworkStatus queries the in-network relation rows through the plan's own Context.
 */
using System;
using Neo.Core;
using Neo.Framework;
using AppService.Core.Models.PatientResponsibilityEstimator.Partner;

namespace cyviRix.Prm.BusinessObject
{
    public class InsurancePlan : EntityObject
    {
        /// <summary>
        /// Each read parses the stored string again through Address.Of with this plan passed in;
        /// each write stores the XmlOf text of the value.
        /// </summary>
        public Address Address { get { return Address.Of(this, GetValue<string>()); } set { SetValue(Address.XmlOf(value)); } }
        /// <summary>
        /// Read-only. It finds the ChcInsurancePlan row whose InsurancePlanUid column refers to
        /// this plan, looking from the other side of the relation.
        /// </summary>
        public ChcInsurancePlan ChcInsurancePlanInsurancePlan { get { return GetInverseObject<ChcInsurancePlan>("InsurancePlanUid"); } }
        public InsuranceCarrier InsuranceCarrier { get { return GetRelatedObject<InsuranceCarrier>("InsuranceCarrierUid"); } set { SetRelatedObject("InsuranceCarrierUid", value); } }
        public Guid InsuranceCarrierUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListPayerTypologySource PayerTypologySource { get { return GetRelatedObject<ListPayerTypologySource>("PayerTypologySourceUid"); } set { SetRelatedObject("PayerTypologySourceUid", value); } }
        public Guid PayerTypologySourceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid InsurancePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string OrderDefaults { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Phone through Phone4 use the same pattern, each in its own column, so setting one never
        /// changes the others.
        /// </summary>
        public Phone Phone { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone2 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone3 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone4 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public ListReimbursementRule ReimbursementRule { get { return GetRelatedObject<ListReimbursementRule>("ReimbursementRuleUid"); } set { SetRelatedObject("ReimbursementRuleUid", value); } }
        public Guid ReimbursementRuleUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool UseCarrierAddress { get { return GetValue<bool>(); } set { SetValue(value); } }

        public Guid? AmountAllowedFeeScheduleUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public bool EligibleAPCM { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool EligibleCCM_CPO { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// These UseCarrier flags sit beside the plan's own EligibleAPCM and EligibleCCM_CPO
        /// values; nothing in this class chooses between the two.
        /// </summary>
        public bool UseCarrierEligibleAPCM { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool UseCarrierEligibleCCM_CPO { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool QualityReportingInitiative { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool CAPValueClinicalQuality { get { return GetValue<bool>(); } set { SetValue(value); } }

        /// <summary>InNetwork when the provider is linked in network with this plan; null otherwise.</summary>
        public InsurancePlanProviderNetworkStatus? GetNetworkStatus(Guid providerUid)
        {
            // Only existence is checked: any relation row with this plan and provider means in
            // network. Example: plan A with a row for provider P returns InNetwork, while provider
            // Q with no row returns null rather than some other status.
            bool inNetwork = new RelInsurancePlanProviderInNetworkStatusFactory(Context).FindFirst("InsurancePlanUid = {0} AND ProviderUid = {1}", InsurancePlanUid, providerUid) != null;
            return inNetwork ? InsurancePlanProviderNetworkStatus.InNetwork : (InsurancePlanProviderNetworkStatus?)null;
        }
    }

    public class InsurancePlanFactory : ObjectFactory<InsurancePlan>
    {
        public InsurancePlanFactory(ObjectContext context) : base(context) { }
    }
}
