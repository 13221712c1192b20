/*
 * Entity naming a default medication unit by MedicationUnitUid alone, with a factory bound to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class DefaultMedicationUnit : EntityObject
    {
        public Guid MedicationUnitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class DefaultMedicationUnitFactory : ObjectFactory<DefaultMedicationUnit>
    {
        public DefaultMedicationUnitFactory(ObjectContext context) : base(context) { }
    }
}
