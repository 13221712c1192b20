using System;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using Neo.Core;

namespace cyviRix.Framework.NeoWrapper
{
    /// <summary>
    /// Creates object contexts: over a context's database, and child contexts that save into their parent.
    /// </summary>
    public class ObjectContextFactory : IObjectContextFactory
    {
        public ObjectContext CreateServerObjectContext(IDBContext dbContext, string applicationComponent, ICompositionRoot compositionRoot)
        {
            return dbContext.GetObjectContext(applicationComponent, false, compositionRoot);
        }

        /// <summary>
        /// An object context over the database of the given context (a database, an application server or the client's server).
        /// </summary>
        public static ObjectContext CreateDefaultObjectContext(IContext context, string manager = null)
        {
            switch (context)
            {
                case IDBContext dbContext:
                    return dbContext.GetObjectContext(manager);
                case PRMServerContext serverContext:
                    return serverContext.PrmDatabase.GetObjectContext(manager);
                case IClientRuntimeContext clientRuntimeContext:
                    return clientRuntimeContext.Server.PrmDatabase.GetObjectContext(manager);
                case PRMServerPairContext servers:
                    return servers.MasterServer.PrmDatabase.GetObjectContext(manager);
                default:
                    throw new ArgumentException("No database for context " + (context == null ? "null" : context.GetType().Name), nameof(context));
            }
        }

        /// <summary>A child context that fetches from the parent and saves into it.</summary>
        public static ObjectContext CreateChildContext(ObjectContext parentContext, string manager)
        {
            return parentContext.CreateChildContext();
        }

        /// <summary>A child context that starts with copies of the parent's objects.</summary>
        public static ObjectContext CreateChildContextCopy(ObjectContext parentContext, string manager)
        {
            return new ObjectContext(parentContext, true);
        }
    }
}
