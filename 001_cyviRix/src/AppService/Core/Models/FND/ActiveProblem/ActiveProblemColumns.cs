/*
 * Names the active problem list columns; values run from Code as 0 to UseableRecordedDate as 21,
 * so inserting one renumbers every later value.
 */
namespace AppService.Core.Models.FND.ActiveProblem
{
    public enum ActiveProblemColumns
    {
        Code,
        DSM_Axis,
        Delete,
        Description,
        Details,
        DiagnosisType,
        HCC112,
        HCC_Category,
        History,
        InfoButton,
        LastDiagnosisDate,
        Name,
        Notes,
        Onset,
        ProblemAssessmentPlan,
        ProblemAssessmentPlanPrev,
        Provider,
        Related,
        Resolved,
        Status,
        Symptom,
        UseableRecordedDate
    }
}
