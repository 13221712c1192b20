/*
 * Links a superbill to a listed diagnosis and shows that diagnosis's codes through the IDiagnosis
 * members. The code properties read through the related ListDiagnosis, and CodeType is worked out
 * from Code10 alone. ContainedInList compares rows by their full description text, and Clone
 * copies the row into another context.
 */
using System;
using Neo.Core;
using Neo.Framework;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.Prm.BusinessObject
{
    public class SuperbillDiagnosis : EntityObject, IDiagnosis
    {
        public ListDiagnosis Diagnosis { get { return GetRelatedObject<ListDiagnosis>("DiagnosisUid"); } set { SetRelatedObject("DiagnosisUid", value); } }
        public Guid DiagnosisUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string FullDescription { get { return GetValue<string>(); } set { SetValue(value); } }

        public Guid SuperbillUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        /// <summary>The codes of the diagnosis the row names.</summary>
        public string Code { get { return Dx == null ? null : Dx.Code; } }
        public string Code9 { get { return Dx == null ? null : Dx.Code9; } }
        public string Code10 { get { return Dx == null ? null : Dx.Code10; } }
        public string CodeDescription { get { return Dx == null ? null : Dx.CodeDescription; } }
        /// <summary>
        /// Dx is null while Row is null, so every code property then yields null rather than
        /// reading the Diagnosis relation.
        /// </summary>
        ListDiagnosis Dx { get { return Row == null ? null : Diagnosis; } }
        /// <summary>
        /// Any non-empty Code10 makes the row ICD10; a null or empty Code10, including when Dx is
        /// null, makes it ICD9, so a row with no diagnosis at all still reports ICD9.
        /// </summary>
        public DiagnosisCodeType CodeType { get { return string.IsNullOrEmpty(Code10) ? DiagnosisCodeType.ICD9 : DiagnosisCodeType.ICD10; } }

        /// <summary>A new diagnosis row in the context with this row's values (but its key), then the values given.</summary>
        public SuperbillDiagnosis Clone(ObjectContext context, Dictionary<string, object> values)
        {
            return EntityCopy.Clone(this, context, values);
        }

        /// <summary>Whether the list holds a diagnosis of the same description; <paramref name="match"/> gets its display order.</summary>
        public bool ContainedInList(List<IDiagnosis> diagnoses, ref int? match)
        {
            // Takes the first item whose FullDescription equals this one by ordinal,
            // case-sensitive string comparison; two null descriptions count as equal.
            IDiagnosis found = diagnoses.FirstOrDefault(d => d.FullDescription == FullDescription);
            if (found == null)
                return false;
            SuperbillDiagnosis superbillDiagnosis = found as SuperbillDiagnosis;
            // An item of another IDiagnosis type still counts as found, but match is then set to
            // null; when nothing is found, match is left unchanged.
            match = superbillDiagnosis != null ? superbillDiagnosis.DisplayOrder : (int?)null;
            return true;
        }
    }

    public class SuperbillDiagnosisFactory : ObjectFactory<SuperbillDiagnosis>
    {
        public SuperbillDiagnosisFactory(ObjectContext context) : base(context) { }
    }
}
