/*
 * Exposes a result tracking row for an order on a visit: CPT code, description, order date and
 * type, and status. The factory runs lookups of these rows within a given ObjectContext. Status
 * and OrderType are free strings, not enums, so any set of allowed values is kept by callers.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewResultTracking : EntityObject
    {
        public string CPT { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Description { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime OrderDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string OrderType { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Status { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ViewResultTrackingFactory : ObjectFactory<ViewResultTracking>
    {
        public ViewResultTrackingFactory(ObjectContext context) : base(context) { }
    }
}
