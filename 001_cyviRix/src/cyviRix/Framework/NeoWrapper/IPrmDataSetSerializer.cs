using System;
using System.Collections.Generic;
using System.Data;
using Neo.Core;

namespace cyviRix.Framework.NeoWrapper
{
    /// <summary>
    /// Tables of rows sent between servers, loaded on arrival into a new data set or into an object store.
    /// </summary>
    public interface IPrmDataSetSerializer : IDisposable
    {
        DataSet LoadIntoNewDataSet();
        IEntityObjectList LoadIntoObjectStore(IObjectStore objectStore, bool removeRowsNotReturned, bool markAsLoaded, out List<string> columnMismatches);
    }
}
