namespace AppService.Core.Models.Configuration
{
    public class ReportServiceConfigurationDto
    {
        public object Catalog { get; set; }
        public object DataSource { get; set; }
        public string WebServiceUrl { get; set; }
    }
}
