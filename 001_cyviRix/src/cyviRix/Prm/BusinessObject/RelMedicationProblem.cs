using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelMedicationProblem : EntityObject
    {
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid MedicationSIGUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelMedicationProblemFactory : ObjectFactory<RelMedicationProblem>
    {
        public RelMedicationProblemFactory(ObjectContext context) : base(context) { }
    }
}
