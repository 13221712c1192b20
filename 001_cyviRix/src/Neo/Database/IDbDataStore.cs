using Neo.Core;

namespace Neo.Database
{
    /// <summary>A data store over a database (SQL Server in the product), as the replication export runs its commands on it.</summary>
    public interface IDbDataStore : IDataStore
    {
    }
}
