/*
 * A patient message and a website URL for the printed estimate.
 */
namespace AppService.Core.Models.PatientResponsibilityEstimator.Partner
{
    public class PrintingDetails
    {
        public string PatientMessage { get; set; }
        public string WebSiteUrl { get; set; }
    }
}
