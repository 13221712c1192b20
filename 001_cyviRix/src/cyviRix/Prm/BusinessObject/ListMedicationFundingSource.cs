/*
 * Maps a medication funding source row through the EntityObject base, with a factory bound to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMedicationFundingSource : EntityObject
    {
        /// <summary>
        /// A plain int; no ordering, range or uniqueness rule is enforced here.
        /// </summary>
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid MedicationFundingSourceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Free text with no length or content check in this class.
        /// </summary>
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListMedicationFundingSourceFactory : ObjectFactory<ListMedicationFundingSource>
    {
        public ListMedicationFundingSourceFactory(ObjectContext context) : base(context) { }
    }
}
