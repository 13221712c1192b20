/*
 * Carries request properties as plain strings, Age and Sex included, so any number or code format
 * is set by whoever fills them.
 */
namespace FrameworkBO.Server.IMO.IPL
{
    public class IPLRequestProperties
    {
        public string ClientApp { get; set; }
        public string ClientAppVersion { get; set; }
        public string UserId { get; set; }
        public string SiteId { get; set; }
        public string PatientId { get; set; }
        public string EncounterId { get; set; }
        public string Age { get; set; }
        public string Sex { get; set; }
    }
}
