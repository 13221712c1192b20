/*
 * Links a PatientCP health concern history to a patient problem diagnosis history, and the row has
 * its own Guid key. PatientProblemDiagnosisHistory loads the record named by
 * PatientProblemDiagnosisHistoryUid, while the health concern side stays a bare Guid. A factory
 * bound to an ObjectContext builds these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelPatientCP_HealthConcern_PatientProblemDiagnosis : EntityObject
    {
        public Guid RelPatientCP_HealthConcern_PatientProblemDiagnosisUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientCP_HealthConcernHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public PatientProblemDiagnosisHistory PatientProblemDiagnosisHistory { get { return GetRelatedObject<PatientProblemDiagnosisHistory>("PatientProblemDiagnosisHistoryUid"); } set { SetRelatedObject("PatientProblemDiagnosisHistoryUid", value); } }
        public Guid PatientProblemDiagnosisHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelPatientCP_HealthConcern_PatientProblemDiagnosisFactory : ObjectFactory<RelPatientCP_HealthConcern_PatientProblemDiagnosis>
    {
        public RelPatientCP_HealthConcern_PatientProblemDiagnosisFactory(ObjectContext context) : base(context) { }
    }
}
