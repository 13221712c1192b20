/*
 * Assigns a calendar template head to a calendar over a date window, plus a factory bound to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelCalendarCalendarTemplateHead : EntityObject
    {
        public Guid RelCalendarCalendarTemplateHeadUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CalendarUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CalendarTemplateHeadUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Both bounds are nullable, so either may be null, and nothing here checks that StartDate
        /// comes before EndDate.
        /// </summary>
        public DateTime? StartDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public DateTime? EndDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
    }

    public class RelCalendarCalendarTemplateHeadFactory : ObjectFactory<RelCalendarCalendarTemplateHead>
    {
        public RelCalendarCalendarTemplateHeadFactory(ObjectContext context) : base(context) { }
    }
}
