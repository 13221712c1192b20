/*
 * Runs one SQL statement on a new connection inside its own transaction and commits it if the
 * statement succeeds.
 */
using System.Data.SqlClient;

namespace FrameworkBO.Server.Repositories.SupportFunctions
{
    internal class SqlCommands
    {
        public static void ExecuteUpdateQuery(string connectionString, string querySql)
        {
            var connection = new SqlConnection(connectionString);
            connection.Open();
            var transaction = connection.BeginTransaction();

            try
            {
                var command = new SqlCommand(querySql, connection, transaction);
                command.ExecuteNonQuery();
                // Commit is reached only if ExecuteNonQuery did not throw.
                transaction.Commit();
            }
            catch (SqlException)
            {
                // Only a SqlException gets an explicit rollback before it is rethrown, while the
                // finally block closes the connection on every path.
                transaction.Rollback();
                connection.Close();

                throw;
            }
            finally
            {
                connection.Close();
            }
        }
    }
}
