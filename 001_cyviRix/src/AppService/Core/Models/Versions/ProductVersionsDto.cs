/*
 * Holds version strings for the app service and the Prm assembly and database, with its build and
 * a client id.
 */
namespace AppService.Core.Models.Versions
{
    public class ProductVersionsDto
    {
        public string AppServiceVersion { get; set; }
        public string ClientId { get; set; }
        public string PrmAssemblyVersion { get; set; }
        public string PrmDatabaseBuild { get; set; }
        public string PrmDatabaseVersion { get; set; }
    }
}
