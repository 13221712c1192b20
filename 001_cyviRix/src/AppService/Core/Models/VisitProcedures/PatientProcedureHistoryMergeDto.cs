/*
 * A memberless class; passing one along conveys no values.
 */
namespace AppService.Core.Models.VisitProcedures
{
    public class PatientProcedureHistoryMergeDto
    {
    }
}
