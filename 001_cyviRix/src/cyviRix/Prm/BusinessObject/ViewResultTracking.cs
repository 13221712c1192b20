using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewResultTracking : EntityObject
    {
    }

    public class ViewResultTrackingFactory : ObjectFactory<ViewResultTracking>
    {
        public ViewResultTrackingFactory(ObjectContext context) : base(context) { }
    }
}
