using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewRxWorkflowQueue2 : EntityObject
    {
    }

    public class ViewRxWorkflowQueue2Factory : ObjectFactory<ViewRxWorkflowQueue2>
    {
        public ViewRxWorkflowQueue2Factory(ObjectContext context) : base(context) { }
    }
}
