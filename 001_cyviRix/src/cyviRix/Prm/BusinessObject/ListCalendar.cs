/*
 * Maps a calendar list row that implements ICalendar. It holds the default provider, by Guid and
 * as a resolved Provider row. It also holds a default service site Guid, a double display
 * interval, a time zone string and an external ID. CalendarUtilities wraps the row for look-ups.
 * The factory binds the type to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject.Interfaces;

namespace cyviRix.Prm.BusinessObject
{
    public class ListCalendar : EntityObject, ICalendar
    {
        public Guid CalendarUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Resolves the Provider row through the same DefaultProviderUid column that the next
        /// property exposes.
        /// </summary>
        public Provider DefaultProvider { get { return GetRelatedObject<Provider>("DefaultProviderUid"); } set { SetRelatedObject("DefaultProviderUid", value); } }
        public Guid DefaultProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DefaultServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public double DisplayInterval { get { return GetValue<double>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>Template and opening-hour look-ups of this calendar.</summary>
        public CalendarUtilities CalendarUtilities { get { return new CalendarUtilities(this); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string TimeZone { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListCalendarFactory : ObjectFactory<ListCalendar>
    {
        public ListCalendarFactory(ObjectContext context) : base(context) { }
    }
}
