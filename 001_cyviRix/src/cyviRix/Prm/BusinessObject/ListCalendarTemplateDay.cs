/*
 * Maps one weekday of a calendar template. It links to its template head by
 * CalendarTemplateHeadUid and stores the day and its start and end times as ints. It lists its
 * slot rows, which match on CalendarTemplateDayUid. The factory binds the type to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListCalendarTemplateDay : EntityObject
    {
        public Guid ListCalendarTemplateDayUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CalendarTemplateHeadUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>The day of the week the template day stands for (System.DayOfWeek).</summary>
        public int DayOfWeek { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>Opening and closing time, minutes after midnight.</summary>
        public int StartTime { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// For a day open from 8:00 to 17:30, StartTime is 480 and EndTime is 1050.
        /// </summary>
        public int EndTime { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// Lists the ListCalendarTemplateDaySlot rows whose CalendarTemplateDayUid equals this
        /// day's key.
        /// </summary>
        public IEntityObjectList<ListCalendarTemplateDaySlot> ListCalendarTemplateDaySlotCalendarTemplateDay { get { return GetRelatedObjects<ListCalendarTemplateDaySlot>("CalendarTemplateDayUid"); } }
    }

    public class ListCalendarTemplateDayFactory : ObjectFactory<ListCalendarTemplateDay>
    {
        public ListCalendarTemplateDayFactory(ObjectContext context) : base(context) { }
    }
}
