using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Calendar : EntityObject
    {
        public string TimeZone { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid CalendarUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class CalendarFactory : ObjectFactory<Calendar>
    {
        public CalendarFactory(ObjectContext context) : base(context) { }
    }
}
