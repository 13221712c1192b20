namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// A task the application server runs synchronously for a client call, over the caller's database; a secured
    /// task runs only for an authenticated caller.
    /// </summary>
    public interface ISyncTask
    {
        bool Secured { get; }

        object Start(IDBContext dbContext, params object[] parameters);
    }
}
