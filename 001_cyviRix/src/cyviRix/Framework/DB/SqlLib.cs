using System.Data;
using System.Data.SqlClient;
using cyviRix.Framework.Context;

namespace cyviRix.Framework.DB
{
    /// <summary>
    /// Opens SQL Server connections to the product databases and runs raw commands on them.
    /// </summary>
    public static class SqlLib
    {
        /// <summary>The running server (its name goes into the connections' application name).</summary>
        public static ServerRuntimeContext ServerRuntimeContext { get; set; }

        /// <summary>Connection string for the database; applicationName names the caller (null: the service name).</summary>
        public static string GetConnectionString(string server, string database, string applicationName = null)
        {
            var builder = new SqlConnectionStringBuilder { DataSource = server, InitialCatalog = database, IntegratedSecurity = true };
            string name = applicationName ?? ServerRuntimeContext?.ServiceName;
            if (!string.IsNullOrEmpty(name))
            {
                builder.ApplicationName = name;
            }
            return builder.ConnectionString;
        }

        /// <summary>An open connection to the database.</summary>
        public static SqlConnection GetConnection(string server, string database, string applicationName)
        {
            var connection = new SqlConnection(GetConnectionString(server, database, applicationName));
            connection.Open();
            return connection;
        }

        public static SqlDataReader ExecuteReader(SqlConnection connection, CommandType commandType, string commandText)
        {
            var command = new SqlCommand(commandText, connection) { CommandType = commandType };
            return command.ExecuteReader();
        }
    }
}
