using System;
using System.Collections.Generic;
using System.Linq;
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
