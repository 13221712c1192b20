using cyviRix.FrameworkBO.Services.Plan.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Interface for plan service.
    /// </summary>
    public interface IPlanService
    {
        /// <summary>
        /// Gets the sorted vist plan diagnoses.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="visitUid">The visit uid</param>
        /// <param name="visitDate">The visit date.</param>
        /// <returns>Returns list of visit plan diagnosis list items.</returns>
        List<VisitPlanDiagnosisListItem> GetSortedVisitPlanDiagnoses(ObjectContext objectContext, Guid visitUid, NeoDate visitDate);

        /// <summary>
        /// Get the visit plan diagnosis display order based on the plan type.
        /// </summary>
        /// <param name="vpd">Visit plan diagnois.</param>
        /// <param name="ptd">Plan tab diagnosis.</param>
        /// <returns>Sort order as int.</returns>
        int GetVisitPlanDiagnosisDisplayOrder(VisitPlanDiagnosis vpd, PlanTabDiagnosis ptd);

        /// <summary>
        /// Get the visit plan diagnosis display order based on the plan type.
        /// </summary>
        /// <param name="vpd">Visit plan diagnois.</param>
        /// <param name="plans">Plan tab diagnosis.</param>
        /// <returns>Sort order as int.</returns>
        int GetVisitPlanDiagnosisDisplayOrder(VisitPlanDiagnosis vpd, List<PlanTabDiagnosis> plans);
    }
}
