namespace AppService.Core.Models.PatientResponsibilityEstimator.Partner
{
    public class GetEstimatePdfResponse
    {
        public string Pdf { get; set; }
    }
}
