using System;
using System.Data;

namespace Neo.Core.Util
{
    /// <summary>Helpers over entity maps and contexts.</summary>
    public static class NeoUtil
    {
        public static string[] GetPrimaryKey(string tableName)
        {
            return ObjectContext.EntityMapFactory.GetMap(tableName).PrimaryKeyColumns;
        }

        /// <summary>Sets LastModifiedDate of every added or changed row of the context that has that column.</summary>
        public static void UpdateAllLastModifiedRows(ObjectContext context, DateTime lastModifiedDate)
        {
            foreach (DataTable table in context.DataSet.Tables)
                if (table.Columns.Contains("LastModifiedDate"))
                    foreach (DataRow row in table.Rows)
                        if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified)
                            row["LastModifiedDate"] = lastModifiedDate;
        }
    }

    /// <summary>Passes the column changes of one object's row to a handler (ObjectContext.RegisterForColumnChanges).</summary>
    public class ColumnChangeBroker
    {
        public delegate void ColumnChangeHandler(object sender, DataColumnChangeEventArgs e);
    }
}
