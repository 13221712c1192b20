/*
 * Wraps a GatherDetailsResponse with a Success flag and a failure message string.
 */
using AppService.Core.Models.PatientResponsibilityEstimate;

namespace AppService.Core.Models.PatientResponsibilityEstimate.Service
{
    public class GetGatherDetailsResponse
    {
        public string FailureMessage { get; set; }
        public GatherDetailsResponse GatherDetailsResponse { get; set; }
        public bool Success { get; set; }
    }
}
