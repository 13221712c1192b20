/*
 * Maps one pharmacy entry for a patient, with a display order and links to ListPharmacy rows. The
 * factory only binds to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientPharmacy : EntityObject
    {
        public Guid PatientPharmacyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// ListPharmacy reads through a ListPharmacyUid column while Pharmacy reads through
        /// PharmacyUid. Only PharmacyUid has a Guid property here, and the two links are set
        /// separately.
        /// </summary>
        public ListPharmacy ListPharmacy { get { return GetRelatedObject<ListPharmacy>("ListPharmacyUid"); } set { SetRelatedObject("ListPharmacyUid", value); } }
        public ListPharmacy Pharmacy { get { return GetRelatedObject<ListPharmacy>("PharmacyUid"); } set { SetRelatedObject("PharmacyUid", value); } }
        public Guid PharmacyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class PatientPharmacyFactory : ObjectFactory<PatientPharmacy>
    {
        public PatientPharmacyFactory(ObjectContext context) : base(context) { }
    }
}
