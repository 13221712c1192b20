namespace AppService.Core.Models.JalvoTec
{
    public class JalvoTecIntegrationDetailsCfg
    {
        public enum EndpointType
        {
        }

    }
}
