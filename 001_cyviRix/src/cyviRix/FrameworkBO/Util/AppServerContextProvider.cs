/*
 * Holds the database context and, when a current server runtime context exists at construction, a
 * PRMServerContext that combines that runtime server and port with the database server and
 * database name. It also creates server object contexts through the injected factory, passing the
 * stored database context and application component. A composition root given per call is used;
 * otherwise the one from the constructor applies. The lazy variant defers the same creation until
 * the value is first needed.
 */
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util
{
    public class AppServerContextProvider : IAppServerDbContext, IObjectContextCreator
    {
        private ICompositionRoot _compositionRoot;
        private cyviRix.Framework.NeoWrapper.IObjectContextFactory _objectContextFactory;

        public AppServerContextProvider(cyviRix.Framework.Interfaces.IDBContext dbContext,                        
            cyviRix.Framework.NeoWrapper.IObjectContextFactory objectContextFactory,
            cyviRix.Framework.Interfaces.IServerRuntimeContextRepository serverRuntimeContextRepository,
            ICompositionRoot compositionRoot)
        {
            this.DBContext = dbContext;
            this._objectContextFactory = objectContextFactory;
            this._compositionRoot = compositionRoot;

            // A null repository or a missing current context leaves PrmServerContext null, so
            // callers of that property must handle null.
            var serverContext = serverRuntimeContextRepository != null ? serverRuntimeContextRepository.CurrentRuntimeContext : null;
            if (serverContext != null)
            {
                PrmServerContext = new PRMServerContext(serverContext.Server, serverContext.Port, dbContext.Server, dbContext.Database, false);                                                         
            }            
        }

        #region IAppServerDbContext Members

        public cyviRix.Framework.Interfaces.IDBContext DBContext
        {
            get; private set;
        }

        public PRMServerContext PrmServerContext
        {
            get; private set;
        }

        #endregion

        #region IObjectContextCreator Members

        public ObjectContext GetDefaultObjectContext(string applicationComponent, ICompositionRoot contextContainer = null)
        {
            // The per-call container overrides the constructor's composition root only when it is
            // non-null.
            ObjectContext objectContext = this._objectContextFactory.CreateServerObjectContext(DBContext, applicationComponent, contextContainer ?? _compositionRoot);
            return objectContext;
        }

        public IDisposableLazy<ObjectContext> GetLazyDefaultObjectContext(string applicationComponent, ICompositionRoot contextContainer = null)
        {
            // The lambda captures applicationComponent and contextContainer, so the context is
            // built with these values at first access rather than now.
            return cyviRix.Framework.DisposableWrappers.DisposableLazy.Create(() => GetDefaultObjectContext(applicationComponent, contextContainer), true);
        }

        #endregion
    }
}
