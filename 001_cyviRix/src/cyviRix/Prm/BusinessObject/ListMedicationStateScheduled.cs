/*
 * Maps a row that pairs a State string with an int Schedule, through the EntityObject base, with a
 * factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMedicationStateScheduled : EntityObject
    {
        public Guid MedicationStateScheduledUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Any int is accepted; this class gives no meaning to particular values.
        /// </summary>
        public int Schedule { get { return GetValue<int>(); } set { SetValue(value); } }
        public string State { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListMedicationStateScheduledFactory : ObjectFactory<ListMedicationStateScheduled>
    {
        public ListMedicationStateScheduledFactory(ObjectContext context) : base(context) { }
    }
}
