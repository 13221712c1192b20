/*
 * Success is true exactly when Url is non-empty, whatever FailureMessage holds.
 */
namespace FrameworkBO.Server.Connect.Providers.VALVIVEX.Utilities
{
    public class BuildUrlResponse
    {
        public bool Success => !string.IsNullOrEmpty(Url);
        public string Url { get; set; }
        public string FailureMessage { get; set; }
    }
}
