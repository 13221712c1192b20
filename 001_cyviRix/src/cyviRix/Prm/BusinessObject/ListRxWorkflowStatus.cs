/*
 * Exposes only the Guid key of a workflow status row, with a factory that builds such rows within
 * an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListRxWorkflowStatus : EntityObject
    {
        public Guid ListRxWorkflowStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListRxWorkflowStatusFactory : ObjectFactory<ListRxWorkflowStatus>
    {
        public ListRxWorkflowStatusFactory(ObjectContext context) : base(context) { }
    }
}
