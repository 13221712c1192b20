namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// A context a task or service runs in (a database, an application server, a pair of servers, the client runtime).
    /// </summary>
    public interface IContext
    {
    }
}
