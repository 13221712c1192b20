using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListCalendarTemplateDay : EntityObject
    {
        public Guid ListCalendarTemplateDayUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CalendarTemplateHeadUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public IEntityObjectList<ListCalendarTemplateDaySlot> ListCalendarTemplateDaySlotCalendarTemplateDay { get { return GetRelatedObjects<ListCalendarTemplateDaySlot>("CalendarTemplateDayUid"); } }
    }
}
