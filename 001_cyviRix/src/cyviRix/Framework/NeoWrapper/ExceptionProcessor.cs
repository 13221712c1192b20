using System;
using System.Data.SqlClient;

namespace cyviRix.Framework.NeoWrapper
{
    /// <summary>Classifies exceptions of data store calls.</summary>
    public static class ExceptionProcessor
    {
        /// <summary>True when <paramref name="e"/> or an inner exception is SQL Server's deadlock victim error (1205).</summary>
        public static bool IsSqlDeadlock(Exception e)
        {
            for (; e != null; e = e.InnerException)
            {
                var sqlException = e as SqlException;
                if (sqlException != null && sqlException.Number == 1205)
                    return true;
            }
            return false;
        }
    }
}
