using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelProviderSupervisor : EntityObject
    {
        public Guid RelProviderSupervisorUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Supervisor { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid SupervisorUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
