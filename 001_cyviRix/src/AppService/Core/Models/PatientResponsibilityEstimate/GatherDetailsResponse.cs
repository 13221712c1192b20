namespace AppService.Core.Models.PatientResponsibilityEstimate
{
    public class GatherDetailsResponse
    {
    }
}
