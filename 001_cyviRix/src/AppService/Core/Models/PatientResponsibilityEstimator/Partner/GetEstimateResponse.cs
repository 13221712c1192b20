namespace AppService.Core.Models.PatientResponsibilityEstimator.Partner
{
    public class GetEstimateResponse
    {
        public string ByteArrayValue { get; set; }
        public string StringValue { get; set; }
    }
}
