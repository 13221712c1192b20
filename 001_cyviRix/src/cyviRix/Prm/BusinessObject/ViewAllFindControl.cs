using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewAllFindControl : EntityObject
    {
    }

    public class ViewAllFindControlFactory : ObjectFactory<ViewAllFindControl>
    {
        public ViewAllFindControlFactory(ObjectContext context) : base(context) { }
    }
}
