/*
 * Carries an estimate PDF as raw bytes.
 */
namespace AppService.Core.Models.PatientResponsibilityEstimator.Partner
{
    public class GetEstimatePdfResponse
    {
        public byte[] Pdf { get; set; }
    }
}
