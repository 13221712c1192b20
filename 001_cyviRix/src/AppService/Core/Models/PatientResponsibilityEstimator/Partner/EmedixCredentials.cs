/*
 * Username, password and TpId strings, carried inside PostSessionRequest.
 */
namespace AppService.Core.Models.PatientResponsibilityEstimator.Partner
{
    public class EmedixCredentials
    {
        public string Password { get; set; }
        public string TpId { get; set; }
        public string Username { get; set; }
    }
}
