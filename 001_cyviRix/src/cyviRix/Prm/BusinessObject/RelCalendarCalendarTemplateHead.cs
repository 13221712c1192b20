using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelCalendarCalendarTemplateHead : EntityObject
    {
        public Guid RelCalendarCalendarTemplateHeadUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelCalendarCalendarTemplateHeadFactory : ObjectFactory<RelCalendarCalendarTemplateHead>
    {
        public RelCalendarCalendarTemplateHeadFactory(ObjectContext context) : base(context) { }
    }
}
