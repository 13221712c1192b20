using Neo.Core;

namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// Creates object contexts over the default database for an application component.
    /// </summary>
    public interface IObjectContextCreator
    {
        ObjectContext GetDefaultObjectContext(string applicationComponent = null, ICompositionRoot contextContainer = null);
        IDisposableLazy<ObjectContext> GetLazyDefaultObjectContext(string applicationComponent, ICompositionRoot contextContainer = null);
    }
}
