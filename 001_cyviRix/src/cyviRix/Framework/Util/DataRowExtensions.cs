using System;
using System.Data;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// Typed reads of a data row's columns.
    /// </summary>
    public static class DataRowExtensions
    {
        /// <summary>The column's Guid (a Guid or its text); Guid.Empty when the column is missing, null or no Guid.</summary>
        public static Guid GetGuid(this DataRow row, string column)
        {
            if (row == null || string.IsNullOrEmpty(column) || !row.Table.Columns.Contains(column))
            {
                return Guid.Empty;
            }
            object value = row[column];
            if (value is Guid)
            {
                return (Guid)value;
            }
            Guid result;
            return value != null && value != DBNull.Value && Guid.TryParse(value.ToString(), out result) ? result : Guid.Empty;
        }
    }
}
