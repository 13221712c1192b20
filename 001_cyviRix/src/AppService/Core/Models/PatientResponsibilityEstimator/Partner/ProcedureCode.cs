namespace AppService.Core.Models.PatientResponsibilityEstimator.Partner
{
    public class ProcedureCode
    {
    }
}
