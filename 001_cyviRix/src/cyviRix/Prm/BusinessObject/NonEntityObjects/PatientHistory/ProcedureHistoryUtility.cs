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

        /// <summary>Within the visit: the patient's procedure history as the visit changes it, standing from the visit's date.</summary>
        public ProcedureHistoryUtility(Visit visit, IEnumerable<Guid> restrictedVisitUids)
            : base(visit.PatientUid, "PatientUid", visit.VisitUid, visit.VisitDate, visit.Context, restrictedVisitUids)
        {
            withinVisit = true;
            historyGroupUid = Guid.Empty;
        }

        /// <summary>The patient's current history row of the procedure the visit procedure records; null when there is none.</summary>
        public PatientProcedureHistory FindPatientProcedureHistory(VisitProcedure visitProcedure)
        {
            return HistoryRows.Standing(OwnerRows(), asOfDate).Where(r => !r.IsDelete).FirstOrDefault(r =>
            {
                PatientProcedure procedure = objectContext.GetObject<PatientProcedure>(r.PatientProcedureUid);
                return procedure != null && procedure.ProcedureUid == visitProcedure.ProcedureUid;
            });
        }

        /// <summary>Moves the history entry to the history group (a new row from the visit's date where the row is part of the record).</summary>
        public PatientProcedureHistory UpdateHistoryGroup(PatientProcedureHistory row, Guid historyGroupUid)
        {
            return Update(row, r => r.HistoryGroupUid, (r, v) => r.HistoryGroupUid = v, historyGroupUid);
        }

        /// <summary>
        /// Adds the visit procedure's procedure to the patient's history, in the history group the visit procedure names,
        /// performed in the time frame given (none: left open).
        /// </summary>
        public PatientProcedureHistory AddPatientProcedure(VisitProcedure visitProcedure, TimeFrame performTimeFrame)
        {
            var procedure = (PatientProcedure)objectContext.CreateObject(typeof(PatientProcedure));
            procedure.ProcedureUid = visitProcedure.ProcedureUid;
            procedure.FullDescription = visitProcedure.Procedure?.Name;
            procedure.RecordDateTime = asOfDate.Value;
            procedure.SortDate = asOfDate.Value;
            procedure.LastModifiedDate = DateTime.Now;
            PatientProcedureHistory row = CreateRow();
            row.PatientProcedureUid = procedure.PatientProcedureUid;
            row.HistoryGroupUid = visitProcedure.AddToHistoryGroupUid;
            row.FullDescription = procedure.FullDescription;
            row.ShortDescription = visitProcedure.Procedure?.ShortDescription;
            if (performTimeFrame != null)
            {
                row.PerformTimeFrame = performTimeFrame;
            }
            return row;
        }

        /// <summary>Every row of the history group active by the date (all rows outside a visit), with all versions of each procedure.</summary>
        public IEntityObjectList<PatientProcedureHistory> GetPatientHistoryList(NeoDate asOf)
        {
            return ToList(OwnerRows().Where(r => (historyGroupUid == Guid.Empty || r.HistoryGroupUid == historyGroupUid)
                && (!withinVisit || HistoryRows.StartedBy(r, asOf))));
        }
    }
}
