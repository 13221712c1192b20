using System;
using System.Data.SqlClient;
using System.Linq;

namespace cyviRix.Framework.Util
{
    /// <summary>SQL Server failures that pass on another attempt: deadlock victim, timeout, lost or refused connection.</summary>
    public static class RetryableSqlExceptionMapper
    {
        private static readonly int[] RetryableNumbers = { 1205, -2, 53, 233, 10053, 10054, 10060, 40197, 40501, 40613 };

        /// <summary>Whether the exception, or one of its inner exceptions, is such a failure.</summary>
        public static bool IsRetryableException(Exception exception)
        {
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                SqlException sql = e as SqlException;
                if ((sql != null && sql.Errors.Cast<SqlError>().Any(x => RetryableNumbers.Contains(x.Number))) || e is TimeoutException)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
