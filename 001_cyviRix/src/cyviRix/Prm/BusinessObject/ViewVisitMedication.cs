/*
 * Exposes a visit medication's e-prescribing state: pharmacy, clearing house, readiness, send
 * response and success, with a factory for context-bound lookups.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewVisitMedication : EntityObject
    {
        public string ClearingHouse { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Pharmacy and PharmacyUid both work on the PharmacyUid key, one as a related ListPharmacy
        /// and the other as the raw Guid.
        /// </summary>
        public ListPharmacy Pharmacy { get { return GetRelatedObject<ListPharmacy>("PharmacyUid"); } set { SetRelatedObject("PharmacyUid", value); } }
        public Guid PharmacyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ReadyToPrescribe { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid RelVisitMedicationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string SendResponse { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Successful is exposed only as int?, so a missing result reads as null rather than as a
        /// number.
        /// </summary>
        public int? SuccessfulNull { get { return GetValue<int?>("Successful"); } set { SetValue(value, "Successful"); } }
        public string ePrescribed { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ViewVisitMedicationFactory : ObjectFactory<ViewVisitMedication>
    {
        public ViewVisitMedicationFactory(ObjectContext context) : base(context) { }
    }
}
