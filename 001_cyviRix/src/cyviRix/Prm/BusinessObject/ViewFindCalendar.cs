/*
 * Entity object for a calendar as listed by a find: its uid, name, external ID, and the default
 * provider and service site uids, with no factory or behavior.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindCalendar : EntityObject
    {
        public Guid CalendarUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DefaultProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DefaultServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
