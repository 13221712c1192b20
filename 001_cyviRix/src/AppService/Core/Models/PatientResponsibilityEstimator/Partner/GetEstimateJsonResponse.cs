/*
 * Carries an estimate as a JSON string, which is not parsed here.
 */
namespace AppService.Core.Models.PatientResponsibilityEstimator.Partner
{
    public class GetEstimateJsonResponse
    {
        public string Json { get; set; }
    }
}
