using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory
{
    /// <summary>
    /// The rules the patient-history tables share. A chart item is a group of history rows (GroupingUid); each row
    /// stands from its ActiveDate until its InactiveDate (open when null), Sequence counts the rows of the group, and
    /// the latest one is the IsCurrentHistoryRow. A change made on a later date closes the latest row on that date
    /// and adds a copy that stands from it. Works on the columns by name, so it serves every history entity that has
    /// them (a missing column is skipped).
    /// </summary>
    public static class HistoryRows
    {
        /// <summary>Whether the row stands on the date; with no date, whether it is the group's current row.</summary>
        public static bool StandsOn(IEntityObject row, NeoDate asOfDate)
        {
            if (NeoDate.IsNullOrEmpty(asOfDate))
            {
                return IsCurrent(row);
            }
            DateTime? active = Date(row, "ActiveDate");
            DateTime? inactive = Date(row, "InactiveDate");
            return (!active.HasValue || active.Value.Date <= asOfDate.Value.Date)
                && (!inactive.HasValue || inactive.Value.Date > asOfDate.Value.Date);
        }

        /// <summary>Whether the row was active by the date (all rows when there is no date).</summary>
        public static bool StartedBy(IEntityObject row, NeoDate asOfDate)
        {
            DateTime? active = Date(row, "ActiveDate");
            return NeoDate.IsNullOrEmpty(asOfDate) || !active.HasValue || active.Value.Date <= asOfDate.Value.Date;
        }

        /// <summary>The group's rows, newest first (Sequence, then ActiveDate, then the current flag).</summary>
        public static List<T> Newest<T>(IEnumerable<T> rows) where T : IEntityObject
        {
            return rows.OrderByDescending(r => Value<int>(r, "Sequence"))
                .ThenByDescending(r => Date(r, "ActiveDate") ?? DateTime.MinValue)
                .ThenByDescending(r => IsCurrent(r))
                .ToList();
        }

        /// <summary>The row of each group that stands on the date.</summary>
        public static List<T> Standing<T>(IEnumerable<T> rows, NeoDate asOfDate) where T : IEntityObject
        {
            return rows.GroupBy(r => Value<Guid>(r, "GroupingUid"))
                .Select(g => Newest(g.Where(r => StandsOn(r, asOfDate))).FirstOrDefault())
                .Where(r => r != null)
                .ToList();
        }

        /// <summary>The group's latest row among <paramref name="groupRows"/>.</summary>
        public static T Latest<T>(IEnumerable<T> groupRows) where T : IEntityObject
        {
            return Newest(groupRows).FirstOrDefault();
        }

        /// <summary>
        /// Adds the row that stands from <paramref name="fromDate"/>: a copy of <paramref name="row"/> (but its key)
        /// with the next Sequence, current and open; the rows it follows stop being current, the latest one on that date.
        /// </summary>
        public static T NewVersion<T>(T row, IEnumerable<T> groupRows, NeoDate fromDate, Func<T> create) where T : IEntityObject
        {
            T newRow = create();
            string key = newRow.Row.Table.PrimaryKey.Length > 0 ? newRow.Row.Table.PrimaryKey[0].ColumnName : null;
            foreach (DataColumn column in row.Row.Table.Columns)
            {
                if (column.ColumnName != key && !column.ReadOnly)
                {
                    newRow.Row[column.ColumnName] = row.Row[column.ColumnName];
                }
            }
            List<T> others = groupRows.Where(r => !ReferenceEquals(r, newRow)).ToList();
            DateTime from = NeoDate.IsNullOrEmpty(fromDate) ? DateTime.Today : fromDate.Value;
            foreach (T other in others.Where(r => IsCurrent(r)))
            {
                Set(other, "IsCurrentHistoryRow", false);
                if (Date(other, "InactiveDate") == null)
                {
                    Set(other, "InactiveDate", from);
                }
            }
            Set(newRow, "Sequence", others.Select(r => Value<int>(r, "Sequence")).DefaultIfEmpty(0).Max() + 1);
            Set(newRow, "ActiveDate", from);
            Set(newRow, "InactiveDate", null);
            Set(newRow, "IsCurrentHistoryRow", true);
            return newRow;
        }

        /// <summary>
        /// Deletes the group's latest row and makes the one before it current and open again; returns that one
        /// (null when the deleted row was the only one).
        /// </summary>
        public static T Rollback<T>(T row, IEnumerable<T> groupRows) where T : class, IEntityObject
        {
            T previous = Newest(groupRows.Where(r => !ReferenceEquals(r, row))).FirstOrDefault();
            row.Delete();
            if (previous != null)
            {
                Set(previous, "IsCurrentHistoryRow", true);
                Set(previous, "InactiveDate", null);
            }
            return previous;
        }

        static bool IsCurrent(IEntityObject row)
        {
            return Value<bool>(row, "IsCurrentHistoryRow");
        }

        static DateTime? Date(IEntityObject row, string column)
        {
            if (!row.Row.Table.Columns.Contains(column))
            {
                return null;
            }
            object value = row.Row[column];
            return value == DBNull.Value ? (DateTime?)null : (DateTime)value;
        }

        static TValue Value<TValue>(IEntityObject row, string column)
        {
            if (!row.Row.Table.Columns.Contains(column) || row.Row[column] == DBNull.Value)
            {
                return default(TValue);
            }
            return (TValue)row.Row[column];
        }

        static void Set(IEntityObject row, string column, object value)
        {
            if (row.Row.Table.Columns.Contains(column))
            {
                row.Row[column] = value ?? DBNull.Value;
            }
        }
    }
}
