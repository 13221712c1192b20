using System;
using Neo.Core;
using Neo.Framework;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.Prm.BusinessObject
{
    public class SuperbillDiagnosis : EntityObject
    {
        public string Diagnosis { get { return GetValue<string>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string FullDescription { get { return GetValue<string>(); } set { SetValue(value); } }

        public Guid SuperbillUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        /// <summary>A new diagnosis row in the context with this row's values (but its key), then the values given.</summary>
        public SuperbillDiagnosis Clone(ObjectContext context, Dictionary<string, object> values)
        {
            return EntityCopy.Clone(this, context, values);
        }

        /// <summary>Whether the list holds a diagnosis of the same description; <paramref name="match"/> gets its display order.</summary>
        public bool ContainedInList(List<IDiagnosis> diagnoses, ref int? match)
        {
            IDiagnosis found = diagnoses.FirstOrDefault(d => d.FullDescription == FullDescription);
            if (found == null)
                return false;
            SuperbillDiagnosis superbillDiagnosis = found as SuperbillDiagnosis;
            match = superbillDiagnosis != null ? superbillDiagnosis.DisplayOrder : (int?)null;
            return true;
        }
    }
}
