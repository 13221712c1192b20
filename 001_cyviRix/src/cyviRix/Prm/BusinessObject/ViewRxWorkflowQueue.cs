/*
 * Exposes an Rx workflow queue view row keyed only by its visit medication link.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewRxWorkflowQueue : EntityObject
    {
        public Guid RelVisitMedicationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
