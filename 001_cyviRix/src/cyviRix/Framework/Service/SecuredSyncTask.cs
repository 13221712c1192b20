using cyviRix.Framework.Interfaces;

namespace cyviRix.Framework.Service
{
    /// <summary>
    /// A task the application server runs synchronously for a client call, over the caller's database.
    /// </summary>
    public abstract class SecuredSyncTask
    {
        public abstract object Start(IDBContext dbContext, params object[] parameters);
    }
}
