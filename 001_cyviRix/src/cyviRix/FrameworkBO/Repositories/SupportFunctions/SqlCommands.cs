/*
 * Runs one SQL statement in its own transaction on a fresh connection: it commits on success,
 * rolls back and rethrows on SqlException, and closes the connection in the finally block.
 */
using System.Data.SqlClient;

namespace cyviRix.FrameworkBO.Repositories.SupportFunctions
{
    internal class SqlCommands
    {
        public static void ExecuteUpdateQuery(string connectionString, string querySql)
        {
            var sqlConnection = new SqlConnection(connectionString);
            sqlConnection.Open();

            var command = new SqlCommand(querySql, sqlConnection);
            SqlTransaction transaction = sqlConnection.BeginTransaction();

            command.Transaction = transaction;

            try
            {
                command.ExecuteNonQuery();

                transaction.Commit();
            }
            catch (SqlException)
            {
                // Only SqlException triggers this rollback; other exception types go straight to
                // the close in the finally block.
                transaction.Rollback();

                sqlConnection.Close();

                throw;
            }
            finally
            {
                sqlConnection.Close();
            }
        }

    }
}
