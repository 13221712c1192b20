namespace AppService.Core.Models.PatientResponsibilityEstimator.Controller
{
    public class CreateSessionResponse
    {
        public string FailureMessage { get; set; }
        public AppService.Core.Models.PatientResponsibilityEstimator.Partner.PostSessionResponse PostSessionResponse { get; set; }
        public bool Success { get; set; }
    }
}
