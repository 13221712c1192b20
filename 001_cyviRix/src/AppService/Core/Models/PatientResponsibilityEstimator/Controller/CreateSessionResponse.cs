namespace AppService.Core.Models.PatientResponsibilityEstimator.Controller
{
    public class CreateSessionResponse
    {
        public string FailureMessage { get; set; }
        public string PostSessionResponse { get; set; }
        public bool Success { get; set; }
    }
}
