using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory
{
    /// <summary>A patient's procedure history of one history group (PatientProcedureHistory rows, one group per procedure).</summary>
    public class ProcedureHistoryUtility : HistoryUtility<PatientProcedureHistory>
    {
        private readonly bool withinVisit;
        private readonly Guid historyGroupUid;

        /// <summary>Reads the group's history; outside a visit every row, not only those to the date, is read.</summary>
        public ProcedureHistoryUtility(Guid patientUid, bool withinVisit, NeoDate asOfDate, ObjectContext objectContext, IEnumerable<Guid> restrictedVisitUids, Guid historyGroupUid)
            : base(patientUid, "PatientUid", Guid.Empty, asOfDate, objectContext, restrictedVisitUids)
        {
            this.withinVisit = withinVisit;
            this.historyGroupUid = historyGroupUid;
        }

        /// <summary>As above, within the visit given by its uid (none: Guid.Empty), as the history content source passes it.</summary>
        public ProcedureHistoryUtility(Guid patientUid, Guid withinVisitUid, NeoDate asOfDate, ObjectContext objectContext, IEnumerable<Guid> restrictedVisitUids, Guid historyGroupUid)
            : this(patientUid, withinVisitUid != Guid.Empty, asOfDate, objectContext, restrictedVisitUids, historyGroupUid)
        {
        }

        /// <summary>Every row of the history group active by the date (all rows outside a visit), with all versions of each procedure.</summary>
        public IEntityObjectList<PatientProcedureHistory> GetPatientHistoryList(NeoDate asOf)
        {
            return ToList(OwnerRows().Where(r => (historyGroupUid == Guid.Empty || r.HistoryGroupUid == historyGroupUid)
                && (!withinVisit || HistoryRows.StartedBy(r, asOf))));
        }
    }
}
