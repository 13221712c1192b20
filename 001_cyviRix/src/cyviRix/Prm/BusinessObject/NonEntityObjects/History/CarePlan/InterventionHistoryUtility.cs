using System;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.History.CarePlan
{
    /// <summary>The interventions of a care plan (PatientCP_InterventionHistory rows, one group per intervention).</summary>
    public class InterventionHistoryUtility : HistoryUtility<PatientCP_InterventionHistory>
    {
        public InterventionHistoryUtility(Guid ownerUid, string ownerColumn, NeoDate asOfDate, ObjectContext objectContext, Guid? userUid = null)
            : base(ownerUid, ownerColumn, Guid.Empty, asOfDate, objectContext, null)
        {
            UserUid = userUid;
        }
    }
}
