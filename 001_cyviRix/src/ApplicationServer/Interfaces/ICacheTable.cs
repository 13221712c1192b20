using System.Collections.Generic;

namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// A table a cache server asks the master for changes of: its name, the change version it last saw and its filter.
    /// </summary>
    public interface ICacheTable
    {
        string TableName { get; }
        long Last_Sync_Version { get; }
        long? Sync_Version { get; }
        string FilterColumn { get; }
        string FilterName { get; }
        bool Required { get; }
        List<string> ChildTables { get; }
        List<string> ComputedColumns { get; }
        bool HasChangeContextToExclude { get; }
        SqlQueryOptimize? QueryOptimizeOption { get; }
    }
}
