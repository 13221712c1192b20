/*
 * Contract for reading the Prm database version and the Prm feature set as typed results.
 */
using System.Linq;
using System.Data.SqlClient;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using Dapper;
using FrameworkBO.Server.Versions;

namespace FrameworkBO.Server.Interfaces.Versions
{
    public interface IVersionRepository
    {
        PrmVersions GetPrmDatabaseVersion();
        PrmFeatures GetPrmFeatures();
    }
}
