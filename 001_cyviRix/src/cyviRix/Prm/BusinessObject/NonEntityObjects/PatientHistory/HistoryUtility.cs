using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using AppService.Core.Models.Common;
using Neo.Core;
using Neo.Core.Qualifiers;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory
{
    /// <summary>
    /// The common part of the history utilities: the history rows of one owner (a patient, a care plan, a
    /// configuration, named by its key column), read as they stood on a date and changed for one visit as
    /// <see cref="HistoryRows"/> says. Rows of restricted visits are left out.
    /// </summary>
    public abstract class HistoryUtility<T> where T : class, IEntityObject
    {
        protected readonly Guid ownerUid;
        protected readonly string ownerColumn;
        protected readonly Guid visitUid;
        protected readonly NeoDate asOfDate;
        protected readonly ObjectContext objectContext;
        protected readonly List<Guid> restrictedVisitUids;

        protected HistoryUtility(Guid ownerUid, string ownerColumn, Guid visitUid, NeoDate asOfDate, ObjectContext objectContext, IEnumerable<Guid> restrictedVisitUids)
        {
            this.ownerUid = ownerUid;
            this.ownerColumn = ownerColumn;
            this.visitUid = visitUid;
            this.asOfDate = NeoDate.IsNullOrEmpty(asOfDate) ? NeoDate.Today : asOfDate;
            this.objectContext = objectContext;
            this.restrictedVisitUids = restrictedVisitUids == null ? new List<Guid>() : restrictedVisitUids.ToList();
        }

        /// <summary>The row of each group that stood on the date, deleted ones only when asked, sorted by the field given.</summary>
        public IEntityObjectList<T> GetCurrentList(NeoDate asOf, bool includeDeleted, string sortField, SortDirection direction)
        {
            var list = ToList(HistoryRows.Standing(OwnerRows(), asOf).Where(r => includeDeleted || !IsDeleted(r)));
            if (!string.IsNullOrEmpty(sortField))
            {
                ((IEntityObjectList)list).Sort(sortField, direction);
            }
            return list;
        }

        /// <summary>The group's rows active by the date, newest first; deleted ones only when asked.</summary>
        public IEntityObjectList<T> GetGroupHistoryList(Guid groupingUid, NeoDate asOf, bool includeDeleted = false)
        {
            return ToList(HistoryRows.Newest(GroupRows(groupingUid).Where(r => HistoryRows.StartedBy(r, asOf) && (includeDeleted || !IsDeleted(r)))));
        }

        /// <summary>The row of the list that stood on the date (the latest one that had started by then).</summary>
        public T GetCurrentFromList(IEnumerable<T> rows, NeoDate asOf)
        {
            return HistoryRows.Newest(rows.Where(r => HistoryRows.StandsOn(r, asOf))).FirstOrDefault();
        }

        protected IEnumerable<T> OwnerRows()
        {
            return Fetch(ownerColumn, ownerUid).Where(r => !IsRestricted(r));
        }

        protected IEnumerable<T> GroupRows(Guid groupingUid)
        {
            return Fetch("GroupingUid", groupingUid);
        }

        /// <summary>The user the changes are stamped with (LastModifiedByUid), when known.</summary>
        protected Guid? UserUid { get; set; }

        /// <summary>
        /// Whether the row may be changed in place or deleted outright: it is its group's latest row and it was written
        /// by this visit (without a visit: on this date). Any other row is part of the record.
        /// </summary>
        public bool CanModifyHistory(T row)
        {
            object active = Column(row, "ActiveDate");
            bool own = visitUid != Guid.Empty
                ? Equals(Column(row, "VisitUid"), visitUid)
                : active != null && ((DateTime)active).Date == asOfDate.Value.Date;
            return own && ReferenceEquals(HistoryRows.Latest(GroupRows((Guid)row.Row["GroupingUid"])), row);
        }

        /// <summary>The row itself when this visit may change it, else the new row that stands from the date.</summary>
        protected T RowToChange(T row)
        {
            T changed = CanModifyHistory(row) ? row : HistoryRows.NewVersion(row, GroupRows((Guid)row.Row["GroupingUid"]), asOfDate, CreateObject);
            if (visitUid != Guid.Empty)
            {
                SetColumn(changed, "VisitUid", visitUid);
            }
            Stamp(changed);
            return changed;
        }

        /// <summary>
        /// The frame's properties for a time frame of the list (the default one when none is chosen) and the value
        /// entered: its name, the text shown ("3 Years ago") and the date it stands for (the birth date for the birth
        /// frame, else the value when it is a date).
        /// </summary>
        public TimespanControlProperties CreateTimespanControlProperties(Guid timeFrameUid, string value, NeoDate birthDate)
        {
            ListTimeFrame listTimeFrame = new ListTimeFrameFactory(objectContext).FindObject(timeFrameUid != Guid.Empty ? timeFrameUid : SystemGuid.TimeFrame_Default);
            var properties = new TimespanControlProperties { TimeFrameUid = listTimeFrame != null ? listTimeFrame.TimeFrameUid : timeFrameUid, Value = value };
            properties.EditText = listTimeFrame?.Name;
            properties.ResultText = string.IsNullOrEmpty(value) ? properties.EditText : string.IsNullOrEmpty(properties.EditText) ? value : value + " " + properties.EditText;
            DateTime date;
            properties.CalculatedDateTime = properties.TimeFrameUid == SystemGuid.TimeFrame_Birth ? birthDate?.ToNullable()
                : DateTime.TryParse(value, out date) ? date : (DateTime?)null;
            return properties;
        }

        /// <summary>Sets a value on the row that holds the change; an unchanged value (null and empty text alike) leaves the row as it is.</summary>
        protected T Update<TValue>(T row, Func<T, TValue> get, Action<T, TValue> set, TValue value)
        {
            TValue current = get(row);
            if (EqualityComparer<TValue>.Default.Equals(current, value)
                || (typeof(TValue) == typeof(string) && string.IsNullOrEmpty(current as string) && string.IsNullOrEmpty(value as string)))
            {
                return row;
            }
            T changed = RowToChange(row);
            set(changed, value);
            return changed;
        }

        /// <summary>Writes a time frame when its frame or value differ from the row's.</summary>
        protected T UpdateTimeFrame(T row, Func<T, TimeFrame> frame, TimespanControlProperties properties)
        {
            TimeFrame current = frame(row);
            if (current.TimeFrameUid == properties.TimeFrameUid && (current.Value ?? "") == (properties.Value ?? ""))
            {
                return row;
            }
            T changed = RowToChange(row);
            TimeFrame timeFrame = frame(changed);
            timeFrame.TimeFrameUid = properties.TimeFrameUid;
            timeFrame.Value = string.IsNullOrEmpty(properties.Value) ? null : properties.Value;
            timeFrame.Answer = properties.ResultText;
            timeFrame.FuzzyDate = properties.CalculatedDateTime;
            return changed;
        }

        /// <summary>
        /// Makes the links of a row (relation rows whose <paramref name="rowKey"/> is the row's key) point at exactly
        /// the targets given: missing links are added, others deleted. Tells whether anything changed.
        /// </summary>
        protected bool SetLinks<TLink>(T row, string rowKey, string targetKey, IEnumerable<Guid> targets) where TLink : class, IEntityObject
        {
            Guid key = (Guid)row.Row[row.Row.Table.PrimaryKey[0].ColumnName];
            List<TLink> links = objectContext.GetObjects<TLink>(new FetchSpecification(typeof(TLink)) { Qualifier = Qualifier.Format(rowKey + " = {0}", key) }).Cast<TLink>().ToList();
            List<Guid> wanted = targets.Distinct().ToList();
            bool changed = false;
            foreach (TLink link in links.Where(l => !wanted.Contains((Guid)l.Row[targetKey])))
            {
                link.Delete();
                changed = true;
            }
            foreach (Guid target in wanted.Where(t => !links.Any(l => (Guid)l.Row[targetKey] == t)))
            {
                IEntityObject link = objectContext.CreateObject(typeof(TLink));
                link.Row[rowKey] = key;
                link.Row[targetKey] = target;
                changed = true;
            }
            return changed;
        }

        /// <summary>The current row of each group given (of the history entity <typeparamref name="TOther"/>), by its key.</summary>
        protected IEnumerable<Guid> CurrentRowKeys<TOther>(IEnumerable<Guid> groupingUids) where TOther : class, IEntityObject
        {
            foreach (Guid groupingUid in groupingUids.Distinct())
            {
                var group = objectContext.GetObjects<TOther>(new FetchSpecification(typeof(TOther)) { Qualifier = Qualifier.Format("GroupingUid = {0}", groupingUid) }).Cast<TOther>();
                TOther current = HistoryRows.Latest(group);
                if (current != null)
                {
                    yield return (Guid)current.Row[current.Row.Table.PrimaryKey[0].ColumnName];
                }
            }
        }

        public bool SameDay(DateTime first, DateTime second)
        {
            return first.Date == second.Date;
        }

        /// <summary>Writes the deletion, with the reason as its notes, on the row that holds the change; returns it.</summary>
        public T MarkAsDeleted(T row, string reason)
        {
            T changed = RowToChange(row);
            SetColumn(changed, "IsDelete", true);
            SetColumn(changed, "Notes", reason);
            return changed;
        }

        /// <summary>
        /// Removes an item's history through its delete procedure on SQL Server (its own connection, outside the
        /// context); returns the procedure's return value, 0 when the rows were removed.
        /// </summary>
        protected static int DeleteHistoryFromDb(string procedure, string historyKeyParameter, Guid patientUid, Guid carePlanUid, Guid historyUid, Guid groupingUid, string connectString)
        {
            using (var command = new SqlCommand(procedure))
            using (command.Connection = new SqlConnection(connectString))
            {
                command.Connection.Open();
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@PatientUid", SqlDbType.UniqueIdentifier).Value = patientUid;
                command.Parameters.Add("@PatientCP_CarePlanUid", SqlDbType.UniqueIdentifier).Value = carePlanUid;
                command.Parameters.Add(historyKeyParameter, SqlDbType.UniqueIdentifier).Value = historyUid;
                command.Parameters.Add("@GroupingUid", SqlDbType.UniqueIdentifier).Value = groupingUid;
                command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                command.ExecuteNonQuery();
                return (int)command.Parameters["RETURN_VALUE"].Value;
            }
        }

        /// <summary>A new group's first row for the owner and the visit, standing from the date.</summary>
        protected T CreateRow()
        {
            T row = CreateObject();
            SetColumn(row, ownerColumn, ownerUid);
            SetColumn(row, "GroupingUid", Guid.NewGuid());
            SetColumn(row, "VisitUid", visitUid);
            SetColumn(row, "ActiveDate", asOfDate.Value);
            SetColumn(row, "Sequence", 1);
            SetColumn(row, "IsCurrentHistoryRow", true);
            Stamp(row);
            return row;
        }

        private void Stamp(T row)
        {
            SetColumn(row, "LastModifiedDate", DateTime.Now);
            if (UserUid.HasValue)
            {
                SetColumn(row, "LastModifiedByUid", UserUid.Value);
            }
        }

        protected T CreateObject()
        {
            return (T)objectContext.CreateObject(typeof(T));
        }

        protected static IEntityObjectList<T> ToList(IEnumerable<T> rows)
        {
            var list = ObjectContext.EntityMapFactory.CreateEntityList<T>();
            foreach (T row in rows)
            {
                list.Add(row);
            }
            return list;
        }

        protected static object Column(T row, string column)
        {
            return row.Row.Table.Columns.Contains(column) && row.Row[column] != DBNull.Value ? row.Row[column] : null;
        }

        protected static void SetColumn(T row, string column, object value)
        {
            if (row.Row.Table.Columns.Contains(column))
            {
                row.Row[column] = value ?? DBNull.Value;
            }
        }

        private IEnumerable<T> Fetch(string column, Guid uid)
        {
            return objectContext.GetObjects<T>(new FetchSpecification(typeof(T)) { Qualifier = Qualifier.Format(column + " = {0}", uid) }).Cast<T>().ToList();
        }

        private bool IsRestricted(T row)
        {
            object visit = Column(row, "VisitUid");
            return visit != null && (Guid)visit != Guid.Empty && restrictedVisitUids.Contains((Guid)visit);
        }

        private static bool IsDeleted(T row)
        {
            return true.Equals(Column(row, "IsDelete"));
        }
    }
}
