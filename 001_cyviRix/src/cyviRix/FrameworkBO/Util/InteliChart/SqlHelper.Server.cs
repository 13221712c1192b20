using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using cyviRix.Framework.Interfaces;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    /// <summary>
    /// The forms the server's portal payloads call: names from a database context, and a query
    /// with a command timeout.
    /// </summary>
    internal static partial class SqlHelper
    {
        public static (string Server, string Database) GetNames(IDBContext dbContext)
        {
            return dbContext == null ? (string.Empty, string.Empty) : (dbContext.Server, dbContext.Database);
        }

        /// <summary>
        /// Like SelectSingleResultSet(query, names), with the command timeout in seconds (SQL
        /// Server's default of 30 when not given).
        /// </summary>
        public static List<T> SelectSingleResultSet<T>(string sqlCommand, (string Server, string Database) columnNames, int timeoutInSeconds = 30)
        {
            var table = new List<object>();
            using (var sqlConnection = new SqlConnection(GetConnectionString(columnNames)))
            {
                var command = new SqlCommand(sqlCommand, sqlConnection) { CommandTimeout = timeoutInSeconds };
                ExecuteQuery(typeof(T), table, sqlConnection, command);
            }
            return table.Cast<T>().ToList();
        }
    }
}
