/*
 * Holds one diagnosis attached to a medication SIG: its ICD-9 and ICD-10 codes, description, code
 * type and display order, plus inactive, deleted and detached flags. EqualsDiagnosis decides
 * whether a visit diagnosis is the same one. MapTo copies the diagnosis over from another row and
 * keeps this row's own key and links. The nested MetaData and DatabaseMetaData classes hold name
 * strings for callers that build queries or read columns.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelMedicationDiagnosis : EntityObject
    {
        public string DiagnosisCode9 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Code { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Code10 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Code9 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CodeDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public DiagnosisCodeType CodeType { get { return GetValue<DiagnosisCodeType>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDetached { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid MedicationSIGUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public static class MetaData { public const string DiagnosisCode = "DiagnosisCode"; public const string DiagnosisCodeType = "DiagnosisCodeType"; public const string Description = "Description"; }
        public Guid RelMedicationDiagnosisUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// DbTableName and the key name equal the class and property names, and the other constants
        /// repeat their property names.
        /// </summary>
        public static class DatabaseMetaData { public const string DbTableName = "RelMedicationDiagnosis"; public const string RelMedicationDiagnosisUid = "RelMedicationDiagnosisUid"; public const string DiagnosisCode9 = "DiagnosisCode9"; public const string Inactive = "Inactive"; public const string IsDelete = "IsDelete"; }
        public ListDiagnosis Diagnosis { get { return GetRelatedObject<ListDiagnosis>("DiagnosisUid"); } set { SetRelatedObject("DiagnosisUid", value); } }
        public MedicationSIG MedicationSIG { get { return GetRelatedObject<MedicationSIG>("MedicationSIGUid"); } set { SetRelatedObject("MedicationSIGUid", value); } }

        /// <summary>Whether this is the visit diagnosis: same ICD-10 code, or same ICD-9 code where there is no ICD-10 one.</summary>
        public bool EqualsDiagnosis(VisitDiagnosis diagnosis)
        {
            // The diagnosis argument must not be null, because it is read here. ICD-10 decides
            // only when both sides have a code. For example, this Code10 A01 against a visit
            // Code10 B02 gives false, even if their Code9 values match.
            if (!string.IsNullOrEmpty(Code10) && !string.IsNullOrEmpty(diagnosis.Code10))
                return Code10 == diagnosis.Code10;
            // Falls back to ICD-9. An empty or null Code9 on this row always gives false, so two
            // rows with no codes at all never count as equal.
            return !string.IsNullOrEmpty(Code9) && Code9 == diagnosis.Code9;
        }

        /// <summary>Takes the diagnosis (codes and description) of another medication diagnosis.</summary>
        public void MapTo(RelMedicationDiagnosis source)
        {
            // Copies only the diagnosis fields. The row key, MedicationSIGUid, DisplayOrder and
            // the Inactive, IsDelete and IsDetached flags keep their values.
            Code = source.Code;
            Code9 = source.Code9;
            Code10 = source.Code10;
            DiagnosisCode9 = source.DiagnosisCode9;
            CodeDescription = source.CodeDescription;
            CodeType = source.CodeType;
        }
    }

    public class RelMedicationDiagnosisFactory : ObjectFactory<RelMedicationDiagnosis>
    {
        public RelMedicationDiagnosisFactory(ObjectContext context) : base(context) { }
    }
}
