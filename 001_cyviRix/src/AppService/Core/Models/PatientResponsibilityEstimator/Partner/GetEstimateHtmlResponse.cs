/*
 * Carries an estimate rendered as an HTML string.
 */
namespace AppService.Core.Models.PatientResponsibilityEstimator.Partner
{
    public class GetEstimateHtmlResponse
    {
        public string Html { get; set; }
    }
}
