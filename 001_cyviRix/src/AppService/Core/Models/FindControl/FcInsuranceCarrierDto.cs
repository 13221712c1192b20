/*
 * Describes an insurance carrier's settings: its corporation, the clearinghouses and payers for
 * claims, eligibility, enrollment and demographics, fee schedules, claim formats, code mappings,
 * preferred laboratories, formatting templates and rule references. Optional references are
 * nullable Guids, while the others are plain Guids, so an unset one reads as Guid.Empty.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FindControl
{
    public class FcInsuranceCarrierDto
    {
        /// <summary>
        /// AcceptAssignment, AcceptAssignmentLabOnly and EligibleCCM_CPO are typed object, so a
        /// caller must check the runtime type before using them.
        /// </summary>
        public object AcceptAssignment { get; set; }
        public object AcceptAssignmentLabOnly { get; set; }
        public Guid AccountTypeUid { get; set; }
        public Guid AlternateInsurancePlanUid { get; set; }
        public Guid? AmountAllowedFeeScheduleUid { get; set; }
        public Guid? AutoWriteoffCreditTypeUid { get; set; }
        public Guid ClaimStatusPayerUid { get; set; }
        public Guid ClearinghouseUid { get; set; }
        public Guid? CodeValidationCarrierMapUid { get; set; }
        public FcCorporationDto Corporation { get; set; }
        public Guid DemographicsClearingHouseUid { get; set; }
        /// <summary>
        /// EM2021Date is nullable but ICD10Date is not, so an unset ICD10Date holds
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? EM2021Date { get; set; }
        public string ERAPayerID { get; set; }
        public Guid? ElectronicClaimFormatUid { get; set; }
        public Guid ElectronicPayerUid { get; set; }
        public Guid EligibilityClearingHouseUid { get; set; }
        public Guid EligibilityPayerUid { get; set; }
        public Guid Eligibility_ListClaimFormatUid { get; set; }
        public object EligibleCCM_CPO { get; set; }
        public Guid EnglishFormattingTemplateUid { get; set; }
        public Guid EnrollmentClearingHouseUid { get; set; }
        public string ExternalID { get; set; }
        public Guid? FeeScheduleUid { get; set; }
        public string GroupIDFormat { get; set; }
        public DateTime ICD10Date { get; set; }
        /// <summary>
        /// Id is a string here, while the other keys on this type are Guids.
        /// </summary>
        public string Id { get; set; }
        public bool Inactive { get; set; }
        public bool IsEPrescribingIncentive { get; set; }
        public string MapToPayerTypeCode { get; set; }
        public string MemberIDFormat { get; set; }
        public bool NoNetwork { get; set; }
        public string Notes { get; set; }
        public Guid PQRIGroupUid { get; set; }
        public Guid? PaperClaimDefaultOptionUid { get; set; }
        public Guid? PaperClaimFormatUid { get; set; }
        /// <summary>
        /// An IList here, whereas FcInsurancePlanDto uses List&lt;Guid&gt; for the same name.
        /// </summary>
        public IList<Guid> PreferredLaboratoriesUid { get; set; }
        public Guid PrmRuleGroupUid { get; set; }
        /// <summary>
        /// Procedure code and service site mappings both reuse FcMapItemDto entries.
        /// </summary>
        public IList<FcMapItemDto> ProcedureCodeMapping { get; set; }
        public bool ReferralRequired { get; set; }
        public Guid ReimbursementRuleUid { get; set; }
        public IList<Guid> RelInsuranceCarrierProviderExclusion { get; set; }
        public bool RequiresABNChecking { get; set; }
        public Guid ScrubProfileUid { get; set; }
        public IList<FcMapItemDto> ServiceSiteMapping { get; set; }
        public Guid SpanishFormattingTemplateUid { get; set; }
        public bool UseProviderFeeSchedule { get; set; }
    }
}
