/*
 * Records one suspected diagnosis for a patient, with its codes, lexical and concept identifiers,
 * scoring factors and, once denied, who denied it, when and why. Nullable columns appear only as
 * Null-suffixed properties, and some of them are paired with a plain form over the same column.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class SuspectedDiagnosis : EntityObject
    {
        public string Code { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Code10 { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid CreatedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// DeniedDate and DeniedProviderUid are non-nullable DateTime and Guid, so these properties
        /// themselves cannot show a missing value.
        /// </summary>
        public DateTime DeniedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid DeniedProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string DeniedReason { get { return GetValue<string>(); } set { SetValue(value); } }
        public decimal HccCommunityFactors { get { return GetValue<decimal>(); } set { SetValue(value); } }
        /// <summary>
        /// HccCommunityFactors and HccModelCat each have a plain and a nullable property over the
        /// one column; only the Null form can carry a missing value.
        /// </summary>
        public decimal? HccCommunityFactorsNull { get { return GetValue<decimal?>("HccCommunityFactors"); } set { SetValue(value, "HccCommunityFactors"); } }
        public int HccModelCat { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? HccModelCatNull { get { return GetValue<int?>("HccModelCat"); } set { SetValue(value, "HccModelCat"); } }
        /// <summary>
        /// LexicalCode, ParentLexicalCode and SnomedCTConceptId are read only as nullable long,
        /// with no plain form.
        /// </summary>
        public long? LexicalCodeNull { get { return GetValue<long?>("LexicalCode"); } set { SetValue(value, "LexicalCode"); } }
        public string LexicalDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public long? ParentLexicalCodeNull { get { return GetValue<long?>("ParentLexicalCode"); } set { SetValue(value, "ParentLexicalCode"); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public long? SnomedCTConceptIdNull { get { return GetValue<long?>("SnomedCTConceptId"); } set { SetValue(value, "SnomedCTConceptId"); } }
        public Guid SuspectedDiagnosisUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
