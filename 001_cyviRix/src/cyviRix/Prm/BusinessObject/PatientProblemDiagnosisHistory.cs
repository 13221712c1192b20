/*
 * Holds one problem or diagnosis history row: its codes (Code, Code9, Code10, LexicalCode,
 * SnomedCTConceptId), its dates, status, provider and visit links, each mapped to a column through
 * GetValue and SetValue. Several int, long, decimal and date columns have a second Null-suffixed
 * property that reads the same column by name as a nullable type. EqualsDiagnosis compares two
 * rows by their code strings alone. The members at the end adapt the row to
 * IProblemDiagnosisHistory, and the factory only passes its ObjectContext to ObjectFactory.
 */
using System;
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject.Interfaces;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A problem or diagnosis history row; PatientProblem and PatientDXHistory are its two kinds.</summary>
    public class PatientProblemDiagnosisHistory : EntityObject, IProblemDiagnosisHistory
    {
        public Guid PatientProblemDiagnosisHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Holds the visit diagnoses whose PatientProblemDiagnosisHistoryUid column points at this
        /// row; the property has no setter.
        /// </summary>
        public IEntityObjectList<VisitDiagnosis> VisitDiagnosisPatientProblemDiagnosisHistory { get { return GetRelatedObjects<VisitDiagnosis>("PatientProblemDiagnosisHistoryUid"); } }
        public NeoDate ActiveDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public string Code { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Code10 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Code9 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CodeDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DSMAxis { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListDisease Disease { get { return GetRelatedObject<ListDisease>("DiseaseUid"); } set { SetRelatedObject("DiseaseUid", value); } }
        public Guid DiseaseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string FullDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// GroupingUid, IsCurrentHistoryRow and Sequence are plain columns; no code here keeps a
        /// single current row per group.
        /// </summary>
        public Guid GroupingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public decimal HccCommunityFactors { get { return GetValue<decimal>(); } set { SetValue(value); } }
        /// <summary>
        /// This reads HccCommunityFactors by name as decimal?, so callers can tell a missing factor
        /// from a stored value.
        /// </summary>
        public decimal? HccCommunityFactorsNull { get { return GetValue<decimal?>("HccCommunityFactors"); } set { SetValue(value, "HccCommunityFactors"); } }
        public int HccModelCat { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? HccModelCatNull { get { return GetValue<int?>("HccModelCat"); } set { SetValue(value, "HccModelCat"); } }
        /// <summary>
        /// Inactive, IsActive and InactiveDate are three separate columns; nothing here keeps them
        /// in agreement.
        /// </summary>
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime? InactiveDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public bool IsActive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsComplete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsCreated { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsCurrentHistoryRow { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsPatientInput { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsProcessed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsPatientProblem { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime LastDiagnosisDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public long LexicalCode { get { return GetValue<long>(); } set { SetValue(value); } }
        public long? LexicalCodeNull { get { return GetValue<long?>("LexicalCode"); } set { SetValue(value, "LexicalCode"); } }
        public string LexicalDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime OnsetDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public TimeFrame OnsetTimeFrame { get { return TimeFrame.Of(this, GetValue<string>()); } set { SetValue(TimeFrame.XmlOf(value)); } }
        public Guid PK { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListProblemStatus ProblemStatus { get { return GetRelatedObject<ListProblemStatus>("ProblemStatusUid"); } set { SetRelatedObject("ProblemStatusUid", value); } }
        public Guid ProblemStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Provider Provider { get { return GetRelatedObject<Provider>("ProviderUid"); } set { SetRelatedObject("ProviderUid", value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// RecordDateTime is a NeoDate, while RecordDateTimeNull reads the same column as
        /// DateTime?, giving two views of one stored value.
        /// </summary>
        public NeoDate RecordDateTime { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public DateTime? RecordDateTimeNull { get { return GetValue<DateTime?>("RecordDateTime"); } set { SetValue(value, "RecordDateTime"); } }
        public TimeFrame ResolvedTimeFrame { get { return TimeFrame.Of(this, GetValue<string>()); } set { SetValue(TimeFrame.XmlOf(value)); } }
        public int Sequence { get { return GetValue<int>(); } set { SetValue(value); } }
        public long SnomedCTConceptId { get { return GetValue<long>(); } set { SetValue(value); } }
        public long? SnomedCTConceptIdNull { get { return GetValue<long?>("SnomedCTConceptId"); } set { SetValue(value, "SnomedCTConceptId"); } }
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }
        public int VisitDiagnosisType { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        /// <summary>The row's key.</summary>
        /// <summary>Whether the other row is the same diagnosis: same ICD-10 code, or same ICD-9 code where either has no ICD-10 one.</summary>
        public bool EqualsDiagnosis(PatientProblemDiagnosisHistory other)
        {
            // When both rows have an ICD-10 code, that code alone decides: this row's "A1" against
            // the other's "A2" gives false even if their Code9 values match. The comparison is
            // case-sensitive. The other row must not be null, since it is read whenever this row
            // has a Code10 or a Code9.
            if (!string.IsNullOrEmpty(Code10) && !string.IsNullOrEmpty(other.Code10))
                return Code10 == other.Code10;
            // This is the fallback on Code9. An empty Code9 on this row always gives false, even
            // when the other row's Code9 is empty too. Example: this row has an empty Code10 and
            // Code9 "B1", and the other has Code10 "A1" and Code9 "B1"; the result is true.
            return !string.IsNullOrEmpty(Code9) && Code9 == other.Code9;
        }
        /// <summary>
        /// Returns Guid.Empty while the entity has no backing Row; otherwise it returns the primary
        /// key value read from the row.
        /// </summary>
        public Guid ItemUid { get { return Row == null ? Guid.Empty : GetPrimaryKeyValue<Guid>(); } }
        /// <summary>
        /// Explicit IProblemDiagnosisHistory member. Because the class's own RecordDateTime is a
        /// NeoDate, one without a value is reported as DateTime.MinValue and cannot be told apart
        /// from a real MinValue date.
        /// </summary>
        DateTime IProblemDiagnosisHistory.RecordDateTime { get { return RecordDateTime.HasValue ? RecordDateTime.Value : DateTime.MinValue; } }
    }

    public class PatientProblemDiagnosisHistoryFactory : ObjectFactory<PatientProblemDiagnosisHistory>
    {
        public PatientProblemDiagnosisHistoryFactory(ObjectContext context) : base(context) { }
    }
}
