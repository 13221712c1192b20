using System.ServiceModel;
using cyviRix.Framework.Context;

namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// An application server's service that runs a method of a server type for a remote caller: the type by its
    /// assembly-qualified name, the method by name, with the server's context as its first argument.
    /// </summary>
    [ServiceContract]
    public interface ISyncTaskManager
    {
        [OperationContract]
        object StartServerSyncTaskContext(string typeName, PRMServerContext serverContext, string machineName, string method, params object[] parameters);
    }
}
