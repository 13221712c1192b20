/*
 * A row tied to a ListMedicationStateScheduled entry through MedicationStateScheduledUid. The
 * loaded object and the Guid property share that name.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelMedicationStateScheduledDrugName : EntityObject
    {
        public ListMedicationStateScheduled MedicationStateScheduled { get { return GetRelatedObject<ListMedicationStateScheduled>("MedicationStateScheduledUid"); } set { SetRelatedObject("MedicationStateScheduledUid", value); } }
        public Guid MedicationStateScheduledUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
