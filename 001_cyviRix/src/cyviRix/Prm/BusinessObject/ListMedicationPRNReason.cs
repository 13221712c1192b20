/*
 * Maps a ListMedicationPRNReason row through the EntityObject base, with a factory bound to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMedicationPRNReason : EntityObject
    {
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid MedicationPRNReasonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Stored as text; this class does not resolve it to a SNOMED description or check that the
        /// concept exists.
        /// </summary>
        public string SnomedConceptID { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListMedicationPRNReasonFactory : ObjectFactory<ListMedicationPRNReason>
    {
        public ListMedicationPRNReasonFactory(ObjectContext context) : base(context) { }
    }
}
