using System;
using cyviRix.Framework.Interfaces;
using StructureMap;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// A scope over the application server's StructureMap container for one piece of work: Initialize binds the
    /// database the work runs against, GetService resolves services in the scope, Dispose ends it.
    /// </summary>
    public class AppServerCompositionRoot : ICompositionRoot, IDisposable
    {
        /// <summary>The server's container, built by the start from the product's registries.</summary>
        public static IContainer ServerContainer { get; set; }

        private IContainer _container;

        public void Initialize(IDBContext dbContext)
        {
            _container?.Dispose();
            _container = (ServerContainer ?? (ServerContainer = new Container())).GetNestedContainer();
            _container.Inject<IDBContext>(dbContext);
            _container.Inject<ICompositionRoot>(this);
        }

        public T GetService<T>()
        {
            return _container.GetInstance<T>();
        }

        public void Dispose()
        {
            _container?.Dispose();
            _container = null;
        }
    }
}
