using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelVisitMedication : RelVisitMedicationBase
    {
    }

    public class RelVisitMedicationFactory : ObjectFactory<RelVisitMedication>
    {
        public RelVisitMedicationFactory(ObjectContext context) : base(context) { }
    }
}
