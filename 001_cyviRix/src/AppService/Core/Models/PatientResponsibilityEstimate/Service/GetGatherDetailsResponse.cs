namespace AppService.Core.Models.PatientResponsibilityEstimate.Service
{
    public class GetGatherDetailsResponse
    {
        public string FailureMessage { get; set; }
        public AppService.Core.Models.PatientResponsibilityEstimate.GatherDetailsResponse GatherDetailsResponse { get; set; }
        public bool Success { get; set; }
    }
}
