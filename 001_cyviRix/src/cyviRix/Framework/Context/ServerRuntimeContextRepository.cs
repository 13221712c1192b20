using System;
using cyviRix.Framework.Interfaces;

namespace cyviRix.Framework.Context
{
    public class ServerRuntimeContextRepository : IServerRuntimeContextRepository
    {
        public ServerRuntimeContext CurrentRuntimeContext => ServerRuntimeContext.CurrentRuntimeContext;

        public Guid CurrentUser => ServerRuntimeContext.CurrentUser;
    }
}
