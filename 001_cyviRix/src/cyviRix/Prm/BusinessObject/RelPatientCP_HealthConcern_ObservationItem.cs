/*
 * Links a PatientCP health concern history to an observation item, and the row has its own Guid
 * key. ObservationItem loads the ListObservationItem named by ObservationItemUid, while the health
 * concern side is only a Guid. A factory bound to an ObjectContext builds these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelPatientCP_HealthConcern_ObservationItem : EntityObject
    {
        public Guid RelPatientCP_HealthConcern_ObservationItemUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientCP_HealthConcernHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListObservationItem ObservationItem { get { return GetRelatedObject<ListObservationItem>("ObservationItemUid"); } set { SetRelatedObject("ObservationItemUid", value); } }
        public Guid ObservationItemUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelPatientCP_HealthConcern_ObservationItemFactory : ObjectFactory<RelPatientCP_HealthConcern_ObservationItem>
    {
        public RelPatientCP_HealthConcern_ObservationItemFactory(ObjectContext context) : base(context) { }
    }
}
