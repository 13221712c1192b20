/*
 * Once a visit is checked out, this loads the visit in the named section's context and gathers its
 * superbills and its performed, undeleted procedures. It adds a superbill only when the visit has
 * none and something was performed. It then sets each superbill's status from the serialized map,
 * keyed by ExternalID. NewSuperbill creates the new superbill's procedure and diagnosis rows in
 * that same context, so the single SaveChanges at the end writes everything together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Framework.Context;
using cyviRix.Framework.Reporting;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Financials
{
    /// <summary>
    /// Brings a visit's billing into its superbills once the visit is checked out: a visit with performed services
    /// and no superbill gets one, with those services and the visit's diagnoses, and each superbill takes the status
    /// the checkout chose for its ExternalID.
    /// </summary>
    public class VisitSuperbillFinancialsProcessor
    {
        public void ExecuteFromFnd(DBContext dbContext, Guid visitUid, string superbillStatusMap, string sectionName)
        {
            WorkflowLog workflowLog = WorkflowLog.Create(sectionName);
            ObjectContext objectContext = dbContext.GetObjectContext(sectionName, true);
            Visit visit = new VisitFactory(objectContext).FindObject(visitUid);
            // An unknown visit ends the call with nothing changed and nothing saved.
            if (visit == null)
            {
                return;
            }
            List<Superbill> superbills = new SuperbillFactory(objectContext).Find("VisitUid = {0}", visitUid).ToList();
            // Deleted or unperformed procedures never reach a new superbill; sorting by
            // DisplayOrder fixes the order in which its lines are numbered.
            List<VisitProcedure> performed = visit.VisitProcedureVisit.Where(vp => vp.IsPerformed && !vp.IsDelete).OrderBy(vp => vp.DisplayOrder).ToList();
            // Superbills that already exist are left as they are, even when some performed
            // procedures have no line in them.
            if (superbills.Count == 0 && performed.Count > 0)
            {
                superbills.Add(NewSuperbill(objectContext, visit, performed, workflowLog));
            }
            SuperbillStatusMap statusMap = SuperbillStatusMap.FromSerializedString(superbillStatusMap);
            foreach (Superbill superbill in superbills)
            {
                Guid statusUid;
                // A superbill whose ExternalID is missing from the map, or maps to an empty Guid,
                // keeps its current status.
                if (statusMap.TryGetStatus(superbill.ExternalID, out statusUid) && statusUid != Guid.Empty)
                {
                    superbill.SuperbillStatusUid = statusUid;
                }
            }
            objectContext.SaveChanges();
        }

        private static Superbill NewSuperbill(ObjectContext objectContext, Visit visit, List<VisitProcedure> performed, WorkflowLog workflowLog)
        {
            Superbill superbill = Superbill.NewVisitSuperbill(visit.VisitUid, objectContext, Guid.Empty, Guid.Empty, workflowLog);
            int displayOrder = 1;
            foreach (VisitProcedure visitProcedure in performed)
            {
                SuperbillProcedure procedure = new SuperbillProcedureFactory(objectContext).CreateObject();
                procedure.SuperbillUid = superbill.SuperbillUid;
                procedure.ProcedureUid = visitProcedure.ProcedureUid;
                // Lines are numbered from 1 in performed order, and a unit count of zero or less
                // is written as "1": Unit 0 becomes "1", while Unit 3 stays "3".
                procedure.DisplayOrder = displayOrder++;
                procedure.Units = Math.Max(1, visitProcedure.Unit).ToString();
                // Each line's service period is the single visit date, used for both start and
                // end.
                procedure.ProcedureServiceDateStart = procedure.ProcedureServiceDateEnd = visit.VisitDate;
            }
            // Diagnoses are numbered from 1 on their own, separately from the procedures.
            displayOrder = 1;
            foreach (VisitDiagnosis visitDiagnosis in visit.VisitDiagnosisVisit.Where(d => !d.IsDelete).OrderBy(d => d.DisplayOrder))
            {
                SuperbillDiagnosis diagnosis = new SuperbillDiagnosisFactory(objectContext).CreateObject();
                diagnosis.SuperbillUid = superbill.SuperbillUid;
                diagnosis.DiagnosisUid = visitDiagnosis.DiagnosisUid;
                diagnosis.DisplayOrder = displayOrder++;
            }
            return superbill;
        }
    }
}
