/*
 * Maps a laboratory row through the EntityObject base and links it to other entities in three
 * ways. Plain properties read and write their columns directly. Laboratory and Report resolve a
 * related object from a key column and pass the object to SetRelatedObject under that column name
 * when set. The three get-only inverse properties find an object on the other side whose
 * LaboratoryUid column points here. The factory creates and finds laboratories within a given
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListLaboratory : EntityObject
    {
        public string AccessionTrackingLaboratory { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool AllowCancelOrders { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Looks up a ListLaboratory by the LaboratoryUid column; when set, it passes the object to
        /// SetRelatedObject under that same column name.
        /// </summary>
        public ListLaboratory Laboratory { get { return GetRelatedObject<ListLaboratory>("LaboratoryUid"); } set { SetRelatedObject("LaboratoryUid", value); } }
        public string LaboratoryLocationLaboratory { get { return GetValue<string>(); } set { SetValue(value); } }
        public string LaboratoryPreferred { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid LaboratoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ListLaboratoryOrderLaboratory { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// A get-only inverse lookup that returns one ObservationOrder tied to this row by its
        /// LaboratoryUid, not a list, so only a single match is exposed. ObservationValueLaboratory
        /// and RelObservationItemLaboratoryLaboratory work the same way.
        /// </summary>
        public ObservationOrder ObservationOrderLaboratory { get { return GetInverseObject<ObservationOrder>("LaboratoryUid"); } }
        public ObservationValue ObservationValueLaboratory { get { return GetInverseObject<ObservationValue>("LaboratoryUid"); } }
        public string PrimaryKeyColumns { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PrimaryKeyValues { get { return GetValue<string>(); } set { SetValue(value); } }
        public RelObservationItemLaboratory RelObservationItemLaboratoryLaboratory { get { return GetInverseObject<RelObservationItemLaboratory>("LaboratoryUid"); } }
        public string RelObservationViewOptionLaboratoryLaboratory { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RelServiceSiteLaboratoryLaboratory { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Reads the related ListReport by the ReportUid column; assigning a report goes through
        /// SetRelatedObject with that column name.
        /// </summary>
        public ListReport Report { get { return GetRelatedObject<ListReport>("ReportUid"); } set { SetRelatedObject("ReportUid", value); } }
        public string ReportPreferred { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ReportUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string SpecimenLabel { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SpecimenLabelPreferred { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid SpecimenLabelUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListLaboratoryFactory : ObjectFactory<ListLaboratory>
    {
        public ListLaboratoryFactory(ObjectContext context) : base(context) { }
    }
}
