using Neo.Core;

namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// A database (server and name) that object contexts are created over.
    /// </summary>
    public interface IDBContext : IContext
    {
        string Server { get; }
        string Database { get; }
        string ConnectString { get; }
        string DBContextString { get; }
        ObjectContext GetObjectContext(string manager, bool updateable = false, ICompositionRoot compositionRoot = null);
        T GetObjectContext<T>(string manager) where T : ObjectContext, new();
    }
}
