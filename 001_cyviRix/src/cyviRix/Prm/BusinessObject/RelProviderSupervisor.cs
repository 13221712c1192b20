/*
 * An entity with its own key and a supervisor link, exposed both as the SupervisorUid column and
 * as the Provider resolved through it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelProviderSupervisor : EntityObject
    {
        public Guid RelProviderSupervisorUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Provider Supervisor { get { return GetRelatedObject<Provider>("SupervisorUid"); } set { SetRelatedObject("SupervisorUid", value); } }
        public Guid SupervisorUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
