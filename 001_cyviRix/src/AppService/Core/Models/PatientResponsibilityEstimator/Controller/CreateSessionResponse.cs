/*
 * Wraps a partner PostSessionResponse with a Success flag and a failure message string.
 */
using AppService.Core.Models.PatientResponsibilityEstimator.Partner;

namespace AppService.Core.Models.PatientResponsibilityEstimator.Controller
{
    public class CreateSessionResponse
    {
        public string FailureMessage { get; set; }
        public PostSessionResponse PostSessionResponse { get; set; }
        public bool Success { get; set; }
    }
}
