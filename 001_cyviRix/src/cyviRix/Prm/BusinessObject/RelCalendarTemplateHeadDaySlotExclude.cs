/*
 * Holds an exclusion entry made of an appointment type, a date and an integer start time, plus a
 * factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelCalendarTemplateHeadDaySlotExclude : EntityObject
    {
        public Guid AppointmentTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime Date { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Stored as an int rather than a DateTime or TimeSpan, and kept separate from the Date
        /// column.
        /// </summary>
        public int StartTime { get { return GetValue<int>(); } set { SetValue(value); } }
    }

    public class RelCalendarTemplateHeadDaySlotExcludeFactory : ObjectFactory<RelCalendarTemplateHeadDaySlotExclude>
    {
        public RelCalendarTemplateHeadDaySlotExcludeFactory(ObjectContext context) : base(context) { }
    }
}
