/*
 * No properties are declared, so instances hold no data.
 */
namespace AppService.Core.Models.FND.FndVisitDiagnosis
{
    public class FndVisitDiagnosisDto
    {
    }
}
