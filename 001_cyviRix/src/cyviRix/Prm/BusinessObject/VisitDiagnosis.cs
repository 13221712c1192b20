using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitDiagnosis : VisitDiagnosisBase
    {
    }

    public class VisitDiagnosisFactory : ObjectFactory<VisitDiagnosis>
    {
        public VisitDiagnosisFactory(ObjectContext context) : base(context) { }
    }
}
