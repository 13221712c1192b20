using cyviRix.Framework.Context;
using Neo.Core;

namespace FrameworkBO.MobileNeo
{
    /// <summary>
    /// Supplies database and Neo object contexts by application component, plus an IFdbContext.
    /// </summary>
    public interface IDBContextProvider
    {
        /// <summary>
        ///  Only used by the MCP for retrieving database server and database 
        ///  name from the deployment information  
        /// </summary>
        PRMServerContext PrmServerContext { get; }
        /// <summary>
        /// The underlying database context the object contexts are built from.
        /// </summary>
        DBContext DBContext { get; }
        /// <summary>
        /// Context for the given application component using the default database settings.
        /// </summary>
        ObjectContext GetDefaultObjectContext(string applicationComponent);
        /// <summary>
        /// Targets an explicit database and server. It records the user and device identity for
        /// that context.
        /// </summary>
        ObjectContext CreateCustomObjectContext(string applicationComponent, string databaseName, string databaseServer,System.Guid userId, string deviceId, string deviceInformation);
        /// <summary>
        /// A null transactionId leaves choosing or creating the transaction to the implementation.
        /// </summary>
        ObjectContext GetTransactionalObjectContext(string applicationComponent, System.Guid? transactionId = null);

        /// <summary>
        /// The caller owns the returned context and must dispose it, because IFdbContext is
        /// IDisposable.
        /// </summary>
        IFdbContext GetFdbContext();
    }
}
