/*
 * Abstract base for a visit diagnosis row whose entity name is VisitDiagnosis. It keeps the
 * diagnosis codes and descriptions, Hcc and SNOMED CT values, notes, display order, and addendum
 * and delete flags. It links the row to its ListDiagnosis, its Visit, and the
 * VisitProcedureDiagnosis rows that point back at it. The ...Null properties share their columns
 * with the plain ones so code can read and store a missing value.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class VisitDiagnosisBase : EntityObject
    {
        public string AddendumNotes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Code, Code9 and Code10 are three independent string columns; setting one does not fill
        /// the others.
        /// </summary>
        public string Code { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Code10 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Code9 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CodeDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DSMAxis { get { return GetValue<string>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string DxPlanHTML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FullDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// HccCommunityFactors and HccCommunityFactorsNull read one column; only the Null form can
        /// store null.
        /// </summary>
        public decimal HccCommunityFactors { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public decimal? HccCommunityFactorsNull { get { return GetValue<decimal?>("HccCommunityFactors"); } set { SetValue(value, "HccCommunityFactors"); } }
        public int HccModelCat { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? HccModelCatNull { get { return GetValue<int?>("HccModelCat"); } set { SetValue(value, "HccModelCat"); } }
        public bool IsAddendum { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// LexicalCode and SnomedCTConceptId are long values and follow the same plain and ...Null
        /// pairing.
        /// </summary>
        public long LexicalCode { get { return GetValue<long>(); } set { SetValue(value); } }
        public long? LexicalCodeNull { get { return GetValue<long?>("LexicalCode"); } set { SetValue(value, "LexicalCode"); } }
        public string LexicalDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NotesHTML { get { return GetValue<string>(); } set { SetValue(value); } }
        public long SnomedCTConceptId { get { return GetValue<long>(); } set { SetValue(value); } }
        public long? SnomedCTConceptIdNull { get { return GetValue<long?>("SnomedCTConceptId"); } set { SetValue(value, "SnomedCTConceptId"); } }
        public string VisitDiagnosisType { get { return GetValue<string>(); } set { SetValue(value); } }
        public int? VisitDiagnosisTypeNull { get { return GetValue<int?>("VisitDiagnosisType"); } set { SetValue(value, "VisitDiagnosisType"); } }
        /// <summary>
        /// DiagnosisUid and VisitUid are also the columns that the Diagnosis and Visit relations
        /// below read and write.
        /// </summary>
        public Guid DiagnosisUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitDiagnosisUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientProblemDiagnosisHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The entity name is VisitDiagnosis, without Base, even though this class is abstract.
        /// </summary>
        public const string CurrentEntityName = "VisitDiagnosis";
        public ListDiagnosis Diagnosis { get { return GetRelatedObject<ListDiagnosis>("DiagnosisUid"); } set { SetRelatedObject("DiagnosisUid", value); } }
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }
        /// <summary>
        /// Read-only collection of the VisitProcedureDiagnosis rows related through their
        /// VisitDiagnosisUid column. There is no setter, so links are changed on the
        /// VisitProcedureDiagnosis side.
        /// </summary>
        public IEntityObjectList<VisitProcedureDiagnosis> VisitProcedureDiagnosisVisitDiagnosis { get { return GetRelatedObjects<VisitProcedureDiagnosis>("VisitDiagnosisUid"); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
