using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Services.Plan.Models
{
    /// <summary>
    /// One entry of a visit's sorted plan diagnoses (IPlanService.GetSortedVisitPlanDiagnoses).
    /// </summary>
    public class VisitPlanDiagnosisListItem
    {
        public VisitPlanDiagnosis Diagnosis { get; set; }
    }
}
