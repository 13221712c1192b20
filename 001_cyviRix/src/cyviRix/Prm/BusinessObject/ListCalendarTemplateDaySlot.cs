using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListCalendarTemplateDaySlot : EntityObject
    {
        public Guid ListCalendarTemplateDaySlotUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListAppointmentType AppointmentType { get { return GetRelatedObject<ListAppointmentType>("AppointmentTypeUid"); } set { SetRelatedObject("AppointmentTypeUid", value); } }
        public Guid AppointmentTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime EndDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime StartDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime StartTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
    }
}
