/*
 * Holds report service connection settings as strings: the web service URL, the data source and
 * the catalog.
 */
namespace AppService.Core.Models.Configuration
{
    public class ReportServiceConfigurationDto
    {
        public string Catalog { get; set; }
        public string DataSource { get; set; }
        public string WebServiceUrl { get; set; }
    }
}
