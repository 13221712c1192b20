using Neo.Core;
using cyviRix.Framework.Context;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Replacing Provider Interfaces in AppService
    /// Just encapsulates an ObjectContext creator and a ServerContext
    /// </summary>
    /// <remarks>
    /// This interface is separate from IAppServerDbContext because it does not need a reference to any xs implementations associated with
    /// cyviRix Environment Server.  Everything used by this interface comes from binaries that are available to App Server
    /// client artifacts like WPF and LDM.
    /// This is only mean to be consumed by classes in GPS and Sync.
    /// </remarks>
    public interface IAppServerDbContext : Framework.Interfaces.IObjectContextCreator
    {
        Framework.Interfaces.IDBContext DBContext { get; }
        PRMServerContext PrmServerContext { get; }
    }
}
