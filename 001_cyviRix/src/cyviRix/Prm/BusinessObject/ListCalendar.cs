using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListCalendar : EntityObject
    {
        public Guid CalendarUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string CalendarUtilities { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid DefaultProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DefaultServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string DisplayInterval { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string TimeZone { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListCalendarFactory : ObjectFactory<ListCalendar>
    {
        public ListCalendarFactory(ObjectContext context) : base(context) { }
    }
}
