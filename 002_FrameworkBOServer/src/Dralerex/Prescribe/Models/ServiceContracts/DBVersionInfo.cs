/*
 * Reports the server name, database name and database version as three strings.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts
{
    public class DBVersionInfo
    {
        public string ServerName { get; set; }

        public string DatabaseName { get; set; }

        public string DatabaseVersion { get; set; }
    }
}
