using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelPatientMedication : RelPatientMedicationBase
    {
    }

    public class RelPatientMedicationFactory : ObjectFactory<RelPatientMedication>
    {
        public RelPatientMedicationFactory(ObjectContext context) : base(context) { }
    }
}
