/*
 * Names a customer database and its server, plus a string id for the entry.
 */
namespace AppService.Core.Models.Configuration
{
    public class CustomerDatabaseConfig
    {
        public string DatabaseName { get; set; }
        public string DatabaseServerName { get; set; }
        public string Id { get; set; }
    }
}
