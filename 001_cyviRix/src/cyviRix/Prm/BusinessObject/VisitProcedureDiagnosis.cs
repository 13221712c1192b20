/*
 * Links one procedure of a visit to one of the visit's diagnoses. VisitProcedureUid and
 * VisitDiagnosisUid are the two keys, each paired with a property that resolves it to the related
 * object, and DisplayOrder orders the links. VisitProcedure finds these rows through its
 * VisitProcedureDiagnosisVisitProcedure list.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitProcedureDiagnosis : EntityObject
    {
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid VisitDiagnosisUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitProcedureDiagnosisUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public VisitDiagnosis VisitDiagnosis { get { return GetRelatedObject<VisitDiagnosis>("VisitDiagnosisUid"); } set { SetRelatedObject("VisitDiagnosisUid", value); } }
        public VisitProcedure VisitProcedure { get { return GetRelatedObject<VisitProcedure>("VisitProcedureUid"); } set { SetRelatedObject("VisitProcedureUid", value); } }
    }

    public class VisitProcedureDiagnosisFactory : ObjectFactory<VisitProcedureDiagnosis>
    {
        public VisitProcedureDiagnosisFactory(ObjectContext context) : base(context) { }
    }
}
