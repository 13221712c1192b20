/*
 * Maps a ListMedicationMfr row through the EntityObject base, with a factory bound to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMedicationMfr : EntityObject
    {
        /// <summary>
        /// A plain int with no range or uniqueness check; equal values are allowed.
        /// </summary>
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// The row's key, stored and read as a Guid through the base.
        /// </summary>
        public Guid MedicationMfrUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListMedicationMfrFactory : ObjectFactory<ListMedicationMfr>
    {
        public ListMedicationMfrFactory(ObjectContext context) : base(context) { }
    }
}
