/*
 * Partner settings: an IsLicensed flag, a Mode typed as object, and RootUrl, Url and EndPoint
 * strings.
 */
namespace AppService.Core.Models.JalvoTec
{
    public class JalvoTecIntegrationPartnerDto
    {
        public string EndPoint { get; set; }
        public bool IsLicensed { get; set; }
        public object Mode { get; set; }
        public string RootUrl { get; set; }
        public string Url { get; set; }
    }
}
