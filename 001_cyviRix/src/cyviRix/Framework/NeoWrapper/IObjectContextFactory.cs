using cyviRix.Framework.Interfaces;
using Neo.Core;

namespace cyviRix.Framework.NeoWrapper
{
    /// <summary>
    /// Creates the object contexts the application server's services work in.
    /// </summary>
    public interface IObjectContextFactory
    {
        ObjectContext CreateServerObjectContext(IDBContext dbContext, string applicationComponent, ICompositionRoot compositionRoot);
    }
}
