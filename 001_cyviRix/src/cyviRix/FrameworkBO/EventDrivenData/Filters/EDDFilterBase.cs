using System;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.EventDrivenData.Filters
{
    /// <summary>
    /// A saved list filter turned into the values a data-change event is checked against; the values also
    /// travel as JSON (the client profile keeps them so).
    /// </summary>
    public abstract class EDDFilterBase
    {
        public object FilterValues { get; set; }

        public string FilterValuesJSON { get; set; }

        /// <summary>Reads the stored list filter into <see cref="FilterValues"/>.</summary>
        protected abstract void ConvertFilter(object args = null);

        /// <summary>The saved list filter; null when there is none with that id.</summary>
        protected ListFilter GetListFilterObject(ObjectContext context, Guid filterId)
        {
            return filterId == Guid.Empty ? null : new ListFilterFactory(context).FindObject(filterId);
        }
    }
}
