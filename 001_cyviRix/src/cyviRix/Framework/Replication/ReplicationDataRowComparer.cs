/*
 * Decides whether two DataRows hold the same values, for use as an IEqualityComparer in hash-based
 * collection or LINQ lookups. Equals checks column counts, then walks x's columns by name and
 * hands each pair of cell values to ObjectEquals, stopping at the first difference. ObjectEquals
 * treats null and DBNull as one empty value, reconciles differing runtime types by conversion or a
 * string fallback, compares byte and char arrays element by element, and logs each difference at
 * debug level through the injected logger.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace cyviRix.Framework.Replication
{
    internal class ReplicationDataRowComparer : IEqualityComparer<DataRow>, IDisposable
    {
        private ILog _logger;
        public ReplicationDataRowComparer(ILog logger)
        {
            _logger = logger;
        }

        public bool Equals(DataRow x, DataRow y)
        {
            // Rows with different column counts are unequal without looking at any values.
            if (x.Table.Columns.Count != y.Table.Columns.Count)
            {
                return false;
            }

            // Cells are read from y by x's column names, so the two tables may order their columns
            // differently.
            foreach (DataColumn col in x.Table.Columns)
            {
                object data_x = x[col.ColumnName];
                object data_y = y[col.ColumnName];

                if (!ObjectEquals(col.ColumnName, data_x, data_y))
                {
                    return false;
                }
            }

            return true;
        }

        public int GetHashCode(DataRow obj)
        {
            // Hashes by column count, which rows this comparer calls equal always share, so
            // hash-based lookups pair them and leave the rest to Equals.
            return obj.Table.Columns.Count;
        }

        public void Dispose()
        {
            // Dispose only drops the logger reference.
            _logger = null;
        }

        public bool ObjectEquals(string columnName, object data_x, object data_y)
        {
            // Catches the same boxed object, two nulls, or DBNull.Value on both sides.
            if (data_x == data_y)
            {
                return true;
            }

            // Null and DBNull count as the same empty value, so null on one side and DBNull on the
            // other match.
            if (data_x == null || data_x == DBNull.Value || data_x is DBNull)
            {
                if (data_y == null || data_y == DBNull.Value || data_y is DBNull)
                {
                    return true;
                }
            }

            // From here on, an empty value on only one side is a difference.
            if (data_x == null || data_x == DBNull.Value || data_x is DBNull)
            {
                return false;
            }

            if (data_y == null || data_y == DBNull.Value || data_y is DBNull)
            {
                return false;
            }

            Type type_x = data_x.GetType();
            Type type_y = data_y.GetType();

            if (type_x != type_y)
            {
                if(_logger.IsDebugEnabled)
                    Util.Logging.LogMessage(_logger, String.Format("Attempt to convert mismatch data type of '{0}':[{1}, {2}].", columnName, type_x.ToString(), type_y.ToString()));
                try
                {
                    // Only y is converted, toward x's type; a y that does not convert back to its
                    // original value counts as different, so argument order does not matter.
                    object converted_y = Convert.ChangeType(data_y, type_x);
                    // For example, an Int32 x of 5 and a string y of "5": y converts to 5 and back
                    // to "5", so 5 is compared. A double y of 5.5 converts to 6 and back to 6.0,
                    // so the method returns false.
                    if (!data_y.Equals(Convert.ChangeType(converted_y, type_y)))
                    {
                        return false;
                    }
                    data_y = converted_y;
                }
                catch
                {
                    if(_logger.IsDebugEnabled)
                        Util.Logging.LogMessage(_logger, String.Format("Mismatched data type conversion of '{0}' failed. Attempt to convert objects data type to string.", columnName));
                    // Reached when either conversion throws; both sides are then compared as
                    // strings.
                    data_x = Convert.ToString(data_x);
                    data_y = Convert.ToString(data_y);
                }
            }

            bool isSame = false;

            // Arrays compare by reference under Equals, so their contents are compared element by
            // element instead.
            if (data_x is Byte[])
            {
                List<byte> byte_x = ((Byte[])data_x).AsEnumerable().ToList();
                List<byte> byte_y = ((Byte[])data_y).AsEnumerable().ToList();

                isSame = byte_x.SequenceEqual(byte_y);
            }
            else if (data_x is Char[])
            {
                List<char> char_x = ((Char[])data_x).AsEnumerable().ToList();
                List<char> char_y = ((Char[])data_y).AsEnumerable().ToList();

                isSame = char_x.SequenceEqual(char_y);
            }
            else
            {
                // Boxed value types and strings compare by value here.
                isSame = data_x.Equals(data_y);
            }

            if (!isSame)
            {
                if (_logger.IsDebugEnabled)
                    Util.Logging.LogMessage(_logger, String.Format("'{0}' had been changed:[{1}, {2}]", columnName, data_x, data_y));
            }

            return isSame;
        }
    }
}
