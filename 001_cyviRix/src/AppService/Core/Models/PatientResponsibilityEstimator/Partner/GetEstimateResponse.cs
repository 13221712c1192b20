/*
 * Holds an estimate as bytes or as a string, in two separate properties.
 */
namespace AppService.Core.Models.PatientResponsibilityEstimator.Partner
{
    public class GetEstimateResponse
    {
        public byte[] ByteArrayValue { get; set; }
        public string StringValue { get; set; }
    }
}
