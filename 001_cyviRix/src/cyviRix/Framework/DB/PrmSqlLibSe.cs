/*
 * Manages a SQL Server database known by server and database name. Connections, commands and
 * parameters for ordinary work come from the SQL client types. Existence checks, creation and
 * deletion run over a separate connection to the server's master database, which Master opens
 * before returning it.
 */
using System.Data.Common;
using System.Data.SqlClient;

namespace cyviRix.Framework.DB
{
    /// <summary>
    /// The client cache in a SQL Server (Express) database.
    /// </summary>
    public class PrmSqlLibSe : PrmSqlLib
    {
        private readonly string server;
        private readonly string database;

        public PrmSqlLibSe(string server, string database)
        {
            this.server = server;
            this.database = database;
        }

        public override string DatabaseName { get { return database; } }
        /// <summary>
        /// For example, server "srv" and database "db" give "srv\db".
        /// </summary>
        public override string DatabasePath { get { return server + "\\" + database; } }

        public override bool DatabaseExist
        {
            get
            {
                using (var connection = Master())
                using (var command = new SqlCommand("SELECT COUNT(*) FROM sys.databases WHERE name = @name", connection))
                {
                    command.Parameters.AddWithValue("@name", database);
                    // The name goes in as a parameter, and COUNT(*) returns an int, so the cast
                    // holds; any matching row means true.
                    return (int)command.ExecuteScalar() > 0;
                }
            }
        }

        public override DbConnection CreateConnection()
        {
            return new SqlConnection(SqlLib.GetConnectionString(server, database));
        }

        public override DbCommand CreateCommand()
        {
            return new SqlCommand();
        }

        public override DbParameter CreateParameter(string name, object value)
        {
            return new SqlParameter(name, value);
        }

        public override void CreateDatabase()
        {
            using (var connection = Master())
            using (var command = new SqlCommand("CREATE DATABASE " + new SqlCommandBuilder().QuoteIdentifier(database), connection))
            {
                command.ExecuteNonQuery();
            }
        }

        public override bool DeleteDatabase(out string error)
        {
            error = null;
            try
            {
                // Pooled connections to the database would keep it in use during DROP DATABASE, so
                // every pool is cleared first, including pools for other databases.
                SqlConnection.ClearAllPools();
                using (var connection = Master())
                using (var command = new SqlCommand("DROP DATABASE " + new SqlCommandBuilder().QuoteIdentifier(database), connection))
                {
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (SqlException e)
            {
                // Only SQL errors become a false result with their message; other exceptions still
                // propagate.
                error = e.Message;
                return false;
            }
        }

        /// <summary>
        /// The connection is returned already open, and the caller disposes it.
        /// </summary>
        private SqlConnection Master()
        {
            var connection = new SqlConnection(SqlLib.GetConnectionString(server, "master"));
            connection.Open();
            return connection;
        }
    }
}
