using System;
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.EventDrivenData;
using FrameworkBO.EventDrivenData.Interfaces;
using Neo.Core;

namespace cyviRix.FrameworkBO.EventDrivenData.Filters
{
    /// <summary>
    /// A client's filter over the columns of a changed row, its values sent as JSON: a changed row applies when every
    /// criterion that is set passes (a list criterion: the row's column holds one of the listed uids). No values: nothing applies.
    /// </summary>
    public abstract class EDDColumnFilter<TValues> : EDDFilterBase, IEDDFilter<TValues> where TValues : class, new()
    {
        protected EDDColumnFilter(string filterJSON)
        {
            if (!String.IsNullOrEmpty(filterJSON))
            {
                this.FilterValuesJSON = filterJSON;
                this.FilterValues = EDDFilterUtil.ConvertFromJSON<TValues>(filterJSON);
            }
        }

        public TValues GetFilterValues()
        {
            return (TValues)this.FilterValues;
        }

        public bool IsDataEventApplyToFilter(EDDChangeEventDetails eventDetails, ObjectContext objContext = null)
        {
            return this.FilterValues != null && Applies(eventDetails, GetFilterValues());
        }

        protected abstract bool Applies(EDDChangeEventDetails eventDetails, TValues values);

        /// <summary>Values of the saved list filter (ListFilterParams) the client chose: its id.</summary>
        protected override void ConvertFilter(object args = null)
        {
            var filterParams = args as ListFilterParams;
            if (filterParams != null && GetListFilterObject(filterParams.ObjContext, filterParams.FilterId) != null)
            {
                this.FilterValues = NewValues(filterParams.FilterId);
            }
        }

        protected abstract TValues NewValues(Guid filterId);

        /// <summary>An empty list passes; else the row must carry the column with one of the listed uids.</summary>
        protected static bool InList(EDDChangeEventDetails eventDetails, string columnName, List<Guid> uids)
        {
            if (uids == null || uids.Count == 0)
            {
                return true;
            }
            Guid value;
            return Guid.TryParse(Column(eventDetails, columnName), out value) && uids.Contains(value);
        }

        protected static string Column(EDDChangeEventDetails eventDetails, string columnName)
        {
            var detail = eventDetails.EntityDetails.FirstOrDefault(x => x.ColumnName == columnName);
            return detail == null ? null : detail.ColumnValue;
        }

        protected static bool IsTrue(EDDChangeEventDetails eventDetails, string columnName)
        {
            string value = Column(eventDetails, columnName);
            return value == "1" || string.Equals(value, bool.TrueString, StringComparison.OrdinalIgnoreCase);
        }
    }
}
