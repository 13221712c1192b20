using System;
using System.ServiceModel;

namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// An application server's service that starts a service task (IServiceTask, by its assembly-qualified type name)
    /// in the server's background for a remote caller.
    /// </summary>
    [ServiceContract]
    public interface IServiceTaskManager
    {
        [OperationContract]
        Guid StartServerAsyncTask(string typeName, object[] parameters, bool autoDispose, IContext[] contexts);
    }
}
