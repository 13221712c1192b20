/*
 * Maps a medication action row through the EntityObject base, with a factory bound to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMedicationAction : EntityObject
    {
        /// <summary>
        /// A plain int; nothing here sorts by it or checks for ties.
        /// </summary>
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid MedicationActionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Kept as text only; unlike ListMedicationFrequency, this class offers no lookup of the
        /// matching SNOMED description.
        /// </summary>
        public string SnomedConceptID { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListMedicationActionFactory : ObjectFactory<ListMedicationAction>
    {
        public ListMedicationActionFactory(ObjectContext context) : base(context) { }
    }
}
