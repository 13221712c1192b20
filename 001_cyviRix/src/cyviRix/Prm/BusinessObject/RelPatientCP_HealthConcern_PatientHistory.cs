/*
 * Links a PatientCP health concern history to a patient history detail, and the row has its own
 * Guid key. PatientHistoryDetail loads the record named by PatientHistoryDetailUid, while the
 * health concern side is only a Guid. A factory bound to an ObjectContext builds these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelPatientCP_HealthConcern_PatientHistory : EntityObject
    {
        public Guid RelPatientCP_HealthConcern_PatientHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientCP_HealthConcernHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public PatientHistoryDetail PatientHistoryDetail { get { return GetRelatedObject<PatientHistoryDetail>("PatientHistoryDetailUid"); } set { SetRelatedObject("PatientHistoryDetailUid", value); } }
        public Guid PatientHistoryDetailUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelPatientCP_HealthConcern_PatientHistoryFactory : ObjectFactory<RelPatientCP_HealthConcern_PatientHistory>
    {
        public RelPatientCP_HealthConcern_PatientHistoryFactory(ObjectContext context) : base(context) { }
    }
}
