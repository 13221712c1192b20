using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelMedicationStateScheduledDrugName : EntityObject
    {
        public string MedicationStateScheduled { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
