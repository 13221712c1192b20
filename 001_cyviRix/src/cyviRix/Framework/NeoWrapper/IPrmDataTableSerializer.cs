using System;
using System.Collections;
using System.Data;
using Neo.Core;

namespace cyviRix.Framework.NeoWrapper
{
    /// <summary>The rows of one table carried between servers (a fetch by key, or one result of a query).</summary>
    public interface IPrmDataTableSerializer : IDisposable
    {
        string TableName { get; }
        int RowCount { get; }
        int Duration { get; set; }
        bool MarkAsLoaded { get; set; }
        DataTable ToDataTable();
        IList LoadIntoObjectStore(IObjectStore objectStore, bool removeRowsNotReturned, bool markAsLoaded);
    }
}
