using System;
using System.Data;

namespace Neo.Database
{
    /// <summary>
    /// Reads the result sets of the SQL Server data store (their table-name rows and business-object tables). SQL Server
    /// can't run here: each call throws NotSupportedException naming it.
    /// </summary>
    public static class DbDataStore
    {
        public static void GetTableName(string resultName, out string tableName, out string auditObjectGuid)
        {
            throw new NotSupportedException("DbDataStore.GetTableName(" + resultName + ") reads SQL Server result sets");
        }

        public static void ConvertToBODataSet(DataSet dataset, string[] tableNames, out string auditObjectGuid)
        {
            throw new NotSupportedException("DbDataStore.ConvertToBODataSet reads SQL Server result sets");
        }
    }
}
