using System.Collections.Generic;

namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// The changed rows of one cache table, as the master sends them.
    /// </summary>
    public interface ICacheTableValues
    {
        string TableName { get; }
        List<IChangeValues> Values { get; }
        bool Complete { get; }
        bool FullSync { get; }
        bool Required { get; }
        bool HasCachedObjects { get; }
    }
}
