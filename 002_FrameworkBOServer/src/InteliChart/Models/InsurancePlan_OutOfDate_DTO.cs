/*
 * Holds one insurance plan with its carrier id, contact details, fee schedules, claim formats, id
 * formats and other settings, as flat values with no behavior.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class InsurancePlan_OutOfDate_DTO
    {
        public Guid InsurancePlanUid { get; set; }
        public Guid InsuranceCarrierUid { get; set; }
        public string ExternalID { get; set; }
        public string Name { get; set; }
        public bool Inactive { get; set; }
        public bool IsCapitated { get; set; }
        public bool UseCarrierAddress { get; set; }
        public string Address { get; set; }
        public string Phone { get; set; }
        /// <summary>
        /// These three extra phone strings have no type or SMS flags, unlike the four-phone list
        /// types.
        /// </summary>
        public string Phone2 { get; set; }
        public string Phone3 { get; set; }
        public string Phone4 { get; set; }
        public bool UseProviderFeeSchedule { get; set; }
        public bool UseCarrierFeeSchedule { get; set; }
        public Guid? FeeScheduleUid { get; set; }
        /// <summary>
        /// Many settings come as a UseCarrier flag followed by the plan's own value, mostly a
        /// nullable Guid. Nothing in this class ties the two together, so the reading code decides
        /// between them.
        /// </summary>
        public bool UseInsuranceCarrierAccountType { get; set; }
        public Guid? AccountTypeUid { get; set; }
        public bool UseCarrierAmountAllowedFeeSchedule { get; set; }
        public Guid? AmountAllowedFeeScheduleUid { get; set; }
        public bool UseCarrierNoNetwork { get; set; }
        public bool NoNetwork { get; set; }
        public bool UseCarrierPaperClaimFormat { get; set; }
        public Guid? PaperClaimFormatUid { get; set; }
        public bool UseCarrierElectronicClaimFormat { get; set; }
        public Guid? ElectronicClaimFormatUid { get; set; }
        public bool UseCarrierPaperClaimDefaultOption { get; set; }
        public Guid? PaperClaimDefaultOptionUid { get; set; }
        public bool UseCarrierMemberIDFormat { get; set; }
        public string MemberIDFormat { get; set; }
        public bool UseCarrierGroupIDFormat { get; set; }
        public string GroupIDFormat { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public Guid? LastModifiedByUid { get; set; }
        public Guid? ReimbursementRuleUid { get; set; }
        public bool UseCarrierAutoWriteoffCreditType { get; set; }
        public Guid? AutoWriteoffCreditTypeUid { get; set; }
        public Guid? CodeValidationCarrierMapUid { get; set; }
        public bool UseCarrierCodeValidation { get; set; }
        public bool ReferralRequired { get; set; }
        public bool UserCarrierReferralRequired { get; set; }
        /// <summary>
        /// Notes and order defaults are free strings, and this class does not check their content.
        /// </summary>
        public string Notes { get; set; }
        public string OrderDefaults { get; set; }
        public Guid? PayerTypologySourceUid { get; set; }
    }
}
