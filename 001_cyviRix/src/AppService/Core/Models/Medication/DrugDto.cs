/*
 * Flat drug record: identity codes, strength and form, a copay string per pharmacy channel,
 * formulary and risk flags, consent fields, and a parallel set of Generic-prefixed fields.
 */
using System;
using cyviRix.Prm.BusinessObject;

namespace AppService.Core.Models.Medication
{
    /// <summary>
    /// The drug of a prescription as the sig writer shows it, with its generic equivalent.
    /// </summary>
    public class DrugDto
    {
        /// <summary>
        /// Both indicators are enums declared on ViewFindDispensable, so their values come from
        /// that type.
        /// </summary>
        public ViewFindDispensable.AKAIndicatorEnum AKAIndicator { get; set; }
        public string Class { get; set; }
        public int? ClassId { get; set; }
        /// <summary>
        /// Copays are strings, not numbers, one per channel: long-term, mail, retail and specialty.
        /// </summary>
        public string CopayLongTerm { get; set; }
        public string CopayMail { get; set; }
        public string CopayRetail { get; set; }
        public string CopaySpecialty { get; set; }
        public string DefaultUnitName { get; set; }
        public Guid? DefaultUnitOfMeasureId { get; set; }
        public string Description { get; set; }
        public string DescriptionTM { get; set; }
        /// <summary>
        /// DrugId is a non-nullable Guid, so it reads Guid.Empty when unset, while GenericDrugId
        /// can be null.
        /// </summary>
        public Guid DrugId { get; set; }
        public string DrugTypeDescription { get; set; }
        public ViewFindDispensable.EPrescribeIndicatorEnum EPrescribeIndicator { get; set; }
        public string FederalDeaClassCode { get; set; }
        public string FormularyStatusName { get; set; }
        /// <summary>
        /// GcnSeqNo and Hicl are nullable ints and may be null.
        /// </summary>
        public int? GcnSeqNo { get; set; }
        public string GenericDescDisplay { get; set; }
        public Guid? GenericDrugId { get; set; }
        public string GenericDrugName { get; set; }
        public int? GenericMedId { get; set; }
        public int? GenericMnId { get; set; }
        public string GenericNdc { get; set; }
        public int? GenericRmid { get; set; }
        public string GenericRxNormCode { get; set; }
        public string GenericRxNormQualifier { get; set; }
        public int? Hicl { get; set; }
        public bool IsFormularyAlternative { get; set; }
        public bool IsFormularyClassAlternative { get; set; }
        public bool IsHighRiskDrug { get; set; }
        public bool IsInactiveOrObsolete { get; set; }
        public bool IsMaintenanceDrug { get; set; }
        public bool IsPayerExpansion { get; set; }
        /// <summary>
        /// MedId and Rmid are plain ints that read 0 when unset, while MnId and the
        /// Generic-prefixed IDs are nullable.
        /// </summary>
        public int MedId { get; set; }
        public int? MnId { get; set; }
        public string Name { get; set; }
        public string Ndc { get; set; }
        /// <summary>
        /// RequiresConsent and RxConsentFormattingTemplateName also appear, with the same names, on
        /// DrugPatientConsentQueryDto.
        /// </summary>
        public bool RequiresConsent { get; set; }
        public int Rmid { get; set; }
        public string RouteDescription { get; set; }
        public string RxConsentFormattingTemplateName { get; set; }
        public string RxNormCode { get; set; }
        public string RxNormQualifier { get; set; }
        public string StandardDoseForm { get; set; }
        public string Strength { get; set; }
        public string StrengthUnits { get; set; }
        public Guid? UnitId { get; set; }
        public string UnitName { get; set; }
        public Guid? UnitOfMeasureId { get; set; }
    }
}
