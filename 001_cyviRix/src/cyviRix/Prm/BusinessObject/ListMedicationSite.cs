/*
 * Maps a medication site row through the EntityObject base, with a factory bound to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMedicationSite : EntityObject
    {
        /// <summary>
        /// A plain int; ties and negative values pass unchecked.
        /// </summary>
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid MedicationSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Free text with no length or content check here.
        /// </summary>
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListMedicationSiteFactory : ObjectFactory<ListMedicationSite>
    {
        public ListMedicationSiteFactory(ObjectContext context) : base(context) { }
    }
}
