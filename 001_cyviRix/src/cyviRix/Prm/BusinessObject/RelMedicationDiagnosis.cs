using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelMedicationDiagnosis : EntityObject
    {
    }

    public class RelMedicationDiagnosisFactory : ObjectFactory<RelMedicationDiagnosis>
    {
        public RelMedicationDiagnosisFactory(ObjectContext context) : base(context) { }
    }
}
