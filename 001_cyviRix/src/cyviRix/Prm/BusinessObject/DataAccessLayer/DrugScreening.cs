using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.DataAccessLayer
{
    /// <summary>
    /// Reads the drug database (FirstDataBank, in SQL Server) for the drug screening: each NDD_* result type is one
    /// stored procedure's rows, a column per property of the same name (or of the name with "Null" after it, where
    /// the type keeps a column's missing value apart from its value).
    /// </summary>
    public static class DrugScreening
    {
        /// <summary>The rows of the drug database procedure, one T per row.</summary>
        public static List<T> Fetch<T>(ObjectContext objectContext, string storedProcedure, params object[] parameters) where T : new()
        {
            var list = new List<T>();
            using (DataSet dataSet = objectContext.DbDataStore.FetchDataSet(storedProcedure, parameters))
            {
                if (dataSet.Tables.Count == 0)
                {
                    return list;
                }
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    list.Add(Read<T>(row));
                }
            }
            return list;
        }

        /// <summary>One row into a new T, column by column; a DBNull leaves the property at its default.</summary>
        public static T Read<T>(DataRow row) where T : new()
        {
            var item = new T();
            foreach (DataColumn column in row.Table.Columns)
            {
                var property = typeof(T).GetProperty(column.ColumnName + "Null") ?? typeof(T).GetProperty(column.ColumnName);
                if (property == null || !property.CanWrite || row.IsNull(column))
                {
                    continue;
                }
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                property.SetValue(item, Convert.ChangeType(row[column], type));
            }
            return item;
        }
    }
}
