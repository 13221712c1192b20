/*
 * The service provider's name and address, with two address lines, city, state and zip code, all
 * held as strings.
 */
namespace AppService.Core.Models.PatientResponsibilityEstimator.Partner
{
    public class ServiceProviderDetails
    {
        public string ServiceProviderAddressLine1 { get; set; }
        public string ServiceProviderAddressLine2 { get; set; }
        public string ServiceProviderCity { get; set; }
        public string ServiceProviderName { get; set; }
        public string ServiceProviderState { get; set; }
        public string ServiceProviderZipCode { get; set; }
    }
}
