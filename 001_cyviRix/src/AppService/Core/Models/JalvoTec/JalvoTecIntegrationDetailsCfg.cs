namespace AppService.Core.Models.JalvoTec
{
    public class JalvoTecIntegrationDetailsCfg
    {
        public string EndpointType { get; set; }
    }
}
