using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelCalendarTemplateHeadDaySlotExclude : EntityObject
    {
    }

    public class RelCalendarTemplateHeadDaySlotExcludeFactory : ObjectFactory<RelCalendarTemplateHeadDaySlotExclude>
    {
        public RelCalendarTemplateHeadDaySlotExcludeFactory(ObjectContext context) : base(context) { }
    }
}
