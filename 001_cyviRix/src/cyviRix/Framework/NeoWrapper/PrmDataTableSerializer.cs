using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Neo.Core;

namespace cyviRix.Framework.NeoWrapper
{
    /// <summary>
    /// The rows of one table as plain values, with their column names: taken from the reader that produced them,
    /// or from the entity map of the table. Serializable, so it crosses servers as it is.
    /// </summary>
    [Serializable]
    public class PrmDataTableSerializer : IPrmDataTableSerializer
    {
        private readonly List<string> _columns;
        private readonly List<Type> _types;
        private List<object[]> _rows = new List<object[]>();

        /// <summary>The rows of an entity's table; the columns are the entity map's.</summary>
        public PrmDataTableSerializer(string tableName)
        {
            TableName = tableName;
            using (DataSet schema = new DataSet())
            {
                ObjectContext.EntityMapFactory.GetMap(tableName).UpdateSchemaInDataSet(schema, SchemaUpdate.Columns);
                DataTable table = schema.Tables[tableName];
                _columns = table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
                _types = table.Columns.Cast<DataColumn>().Select(c => c.DataType).ToList();
            }
        }

        /// <summary>The rows the reader's current result holds, under the given table name.</summary>
        public PrmDataTableSerializer(string tableName, IDataReader reader)
        {
            TableName = tableName;
            _columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
            _types = Enumerable.Range(0, reader.FieldCount).Select(reader.GetFieldType).ToList();
        }

        /// <summary>The index-th result of a query, named as a DataSet names unnamed tables (Table, Table1, ...).</summary>
        public PrmDataTableSerializer(IDataReader reader, int index) : this(index == 0 ? "Table" : "Table" + index, reader)
        {
        }

        public string TableName { get; }

        public int RowCount => _rows.Count;

        /// <summary>Milliseconds the fetch took.</summary>
        public int Duration { get; set; }

        /// <summary>Whether the rows' objects are marked as loaded from the store when they are imported.</summary>
        public bool MarkAsLoaded { get; set; }

        /// <summary>Adds a row: its values in column order.</summary>
        public void AddRow(object[] values)
        {
            _rows.Add(values);
        }

        public DataTable ToDataTable()
        {
            DataTable table = new DataTable(TableName);
            for (int i = 0; i < _columns.Count; i++)
            {
                table.Columns.Add(_columns[i], _types[i]);
            }
            foreach (object[] values in _rows)
            {
                table.Rows.Add(values);
            }
            table.AcceptChanges();
            return table;
        }

        /// <summary>Imports the rows into the object store (entity tables) and returns their objects.</summary>
        public IList LoadIntoObjectStore(IObjectStore objectStore, bool removeRowsNotReturned, bool markAsLoaded)
        {
            List<IEntityObject> objects = new List<IEntityObject>();
            foreach (DataRow row in ToDataTable().Rows)
            {
                IEntityObject entity = objectStore.ImportRow(row);
                if (entity != null)
                {
                    objects.Add(entity);
                }
            }
            return objects;
        }

        public void Dispose()
        {
            _rows = new List<object[]>();
        }
    }
}
