using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitProcedureDiagnosis : EntityObject
    {
    }

    public class VisitProcedureDiagnosisFactory : ObjectFactory<VisitProcedureDiagnosis>
    {
        public VisitProcedureDiagnosisFactory(ObjectContext context) : base(context) { }
    }
}
