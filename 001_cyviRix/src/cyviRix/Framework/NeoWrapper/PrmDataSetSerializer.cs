using System;
using System.Collections.Generic;
using System.Data;
using Neo.Core;
using Neo.Core.Util;

namespace cyviRix.Framework.NeoWrapper
{
    /// <summary>
    /// Carries the tables of a data set (or of an object context) between servers: serializable, binary, and
    /// loaded on arrival into a new data set or into an object store.
    /// </summary>
    [Serializable]
    public class PrmDataSetSerializer : IPrmDataSetSerializer
    {
        private DataSet _dataSet;

        /// <summary>An empty set; useBusinessObjects says the rows are entity rows (loaded as entity objects).</summary>
        public PrmDataSetSerializer(bool useBusinessObjects)
        {
            UseBusinessObjects = useBusinessObjects;
            _dataSet = new PrmDataSet();
        }

        public PrmDataSetSerializer(DataSet dataSet) : this(dataSet, true) { }

        public PrmDataSetSerializer(DataSet dataSet, bool useBusinessObjects) : this(useBusinessObjects)
        {
            foreach (DataTable table in dataSet.Tables)
            {
                _dataSet.Tables.Add(table.Copy());
            }
        }

        /// <summary>The rows an object context holds.</summary>
        public PrmDataSetSerializer(ObjectContext context) : this(context.DataSet) { }

        public bool UseBusinessObjects { get; }

        /// <summary>Milliseconds the fetch took.</summary>
        public int Duration { get; set; }

        /// <summary>The cached tables (entity maps held in a cache) the rows came from, and whether rows of them were deleted.</summary>
        public List<DefaultEntityMapFactory.CacheTableInfo> CachedTableNames { get; } = new List<DefaultEntityMapFactory.CacheTableInfo>();

        /// <summary>Adds one table's rows to the set.</summary>
        public void AddDataTable(IPrmDataTableSerializer table)
        {
            _dataSet.Tables.Add(table.ToDataTable());
        }

        public DataSet LoadIntoNewDataSet()
        {
            return _dataSet.Copy();
        }

        /// <summary>
        /// Imports every row into the object store (which keeps its own changed rows) and returns their objects.
        /// The store imports whole rows, so columnMismatches stays empty.
        /// </summary>
        public IEntityObjectList LoadIntoObjectStore(IObjectStore objectStore, bool removeRowsNotReturned, bool markAsLoaded, out List<string> columnMismatches)
        {
            columnMismatches = new List<string>();
            var objects = new EntityObjectList<IEntityObject>();
            foreach (DataTable table in _dataSet.Tables)
            {
                foreach (DataRow row in table.Rows)
                {
                    IEntityObject entity = objectStore.ImportRow(row);
                    if (entity != null)
                    {
                        objects.Add(entity);
                    }
                }
            }
            return objects;
        }

        public void Dispose()
        {
            _dataSet?.Dispose();
            _dataSet = null;
        }
    }
}
