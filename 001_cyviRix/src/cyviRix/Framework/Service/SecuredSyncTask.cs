using cyviRix.Framework.Interfaces;

namespace cyviRix.Framework.Service
{
    /// <summary>
    /// A task the application server runs synchronously for a client call, over the caller's database.
    /// </summary>
    public abstract class SecuredSyncTask
    {
        /// <summary>The task's default work; a task that is only called by its named methods has none.</summary>
        public virtual object Start(IDBContext dbContext, params object[] parameters)
        {
            throw new System.MissingMethodException(GetType().FullName, "Start");
        }
    }
}
