/*
 * Describes an insurance plan under the carrier named by InsuranceCarrierUid, with its own
 * address, phones, fee schedules, claim formats, ID formats and other settings. Most settings are
 * paired with a UseCarrier flag on the same subject; this type only stores both values and picks
 * neither.
 */
using System;

namespace AppService.Core.Models.FindControl
{
    public class FcInsurancePlanDto
    {
        public Guid AccountTypeUid { get; set; }
        public FcAddressDto Address { get; set; }
        public Guid? AmountAllowedFeeScheduleUid { get; set; }
        public Guid? AutoWriteoffCreditTypeUid { get; set; }
        public Guid? ElectronicClaimFormatUid { get; set; }
        public string ExternalID { get; set; }
        public Guid? FeeScheduleUid { get; set; }
        public string GroupIDFormat { get; set; }
        public string Id { get; set; }
        public bool Inactive { get; set; }
        public Guid InsuranceCarrierUid { get; set; }
        /// <summary>
        /// This nests a type that has no members.
        /// </summary>
        public FcChcInsurancePlanDto InsurancePlanChc { get; set; }
        public string MemberIDFormat { get; set; }
        public string Name { get; set; }
        public bool NoNetwork { get; set; }
        public string Notes { get; set; }
        public string OrderDefaults { get; set; }
        public Guid? PaperClaimDefaultOptionUid { get; set; }
        public Guid? PaperClaimFormatUid { get; set; }
        /// <summary>
        /// PayerTypologySourceUid has no matching UseCarrier flag.
        /// </summary>
        public Guid? PayerTypologySourceUid { get; set; }
        public FcPhoneDto Phone1 { get; set; }
        public FcPhoneDto Phone2 { get; set; }
        public FcPhoneDto Phone3 { get; set; }
        public FcPhoneDto Phone4 { get; set; }
        /// <summary>
        /// A List&lt;Guid&gt; here, whereas FcInsuranceCarrierDto uses IList&lt;Guid&gt;.
        /// </summary>
        public System.Collections.Generic.List<System.Guid> PreferredLaboratoriesUid { get; set; }
        public bool ReferralRequired { get; set; }
        public Guid ReimbursementRuleUid { get; set; }
        public bool UseCarrierAddress { get; set; }
        public bool UseCarrierAmountAllowedFeeSchedule { get; set; }
        public bool UseCarrierAutoWriteoffCreditType { get; set; }
        public bool UseCarrierElectronicClaimFormat { get; set; }
        public bool UseCarrierFeeSchedule { get; set; }
        public bool UseCarrierGroupIDFormat { get; set; }
        public bool UseCarrierMemberIDFormat { get; set; }
        public bool UseCarrierNoNetwork { get; set; }
        public bool UseCarrierPaperClaimDefaultOption { get; set; }
        public bool UseCarrierPaperClaimFormat { get; set; }
        /// <summary>
        /// This pairs with AccountTypeUid, which is a plain Guid rather than a nullable one.
        /// </summary>
        public bool UseInsuranceCarrierAccountType { get; set; }
        public bool UseProviderFeeSchedule { get; set; }
        public bool UserCarrierReferralRequired { get; set; }
    }
}
