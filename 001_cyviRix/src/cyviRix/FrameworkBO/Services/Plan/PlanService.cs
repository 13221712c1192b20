using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Plan.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.Plan
{
    /// <summary>
    /// The plan diagnoses of a visit (the VisitPlanDiagnosis rows of its visit diagnoses), in the order the plan tab shows them.
    /// </summary>
    public class PlanService : IPlanService
    {
        public List<VisitPlanDiagnosisListItem> GetSortedVisitPlanDiagnoses(ObjectContext objectContext, Guid visitUid, NeoDate visitDate)
        {
            var diagnosisUids = new VisitDiagnosisFactory(objectContext).Find("VisitUid = {0}", visitUid)
                .Select(d => d.VisitDiagnosisUid).ToList();
            if (diagnosisUids.Count == 0)
            {
                return new List<VisitPlanDiagnosisListItem>();
            }

            return new VisitPlanDiagnosisFactory(objectContext).Find("VisitDiagnosisUid IN {0}", diagnosisUids)
                .OrderBy(vpd => GetVisitPlanDiagnosisDisplayOrder(vpd, (PlanTabDiagnosis)null))
                .Select(vpd => new VisitPlanDiagnosisListItem { Diagnosis = vpd })
                .ToList();
        }

        public int GetVisitPlanDiagnosisDisplayOrder(VisitPlanDiagnosis vpd, PlanTabDiagnosis ptd)
        {
            // A stored order wins; else the order of the current (not historical) plan-tab entry of the same diagnosis.
            if (vpd.DisplayOrder != 0 || ptd == null || ptd.FromHistory || ptd.Uid != vpd.VisitDiagnosisUid)
            {
                return vpd.DisplayOrder;
            }
            return ptd.DisplayOrder;
        }

        public int GetVisitPlanDiagnosisDisplayOrder(VisitPlanDiagnosis vpd, List<PlanTabDiagnosis> plans)
        {
            var match = plans == null ? null : plans.Find(p => !p.FromHistory && p.Uid == vpd.VisitDiagnosisUid);
            return GetVisitPlanDiagnosisDisplayOrder(vpd, match);
        }
    }
}
