/*
 * Maps a medication category row through the EntityObject base, with a factory bound to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMedicationCategory : EntityObject
    {
        /// <summary>
        /// An int with no range check; equal values are allowed, and how ties are ordered is left
        /// to whoever sorts.
        /// </summary>
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// A stored flag; nothing in this class acts on it.
        /// </summary>
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid MedicationCategoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListMedicationCategoryFactory : ObjectFactory<ListMedicationCategory>
    {
        public ListMedicationCategoryFactory(ObjectContext context) : base(context) { }
    }
}
