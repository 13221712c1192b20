/*
 * Identifies an estimate by its session token.
 */
namespace AppService.Core.Models.PatientResponsibilityEstimator.Partner
{
    public class GetEstimateRequest
    {
        public string SessionToken { get; set; }
    }
}
