namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// The running application server as code outside the context classes sees it.
    /// </summary>
    public interface IServerRuntimeContext
    {
        /// <summary>The product database this server serves.</summary>
        IDBContext DBConnection { get; }
    }
}
