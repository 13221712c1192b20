// Stand-in for SQL Server: the product's data store is a SQL Server database, which can't run here. This store keeps
// the saved rows per table in memory (one DataTable per entity map), answers fetches by evaluating the qualifier on
// those rows, and serves every context over it, so a new or sibling context sees what an earlier one saved. Raw SQL
// and stored procedures need SQL Server: they throw NotSupportedException naming the call.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Neo.Core;

namespace Stubs.SqlServer
{
    public class InMemoryDataStore : ISqlDataStore
    {
        readonly DataSet tables = new DataSet("InMemoryDataStore");
        readonly object sync = new object();

        public InMemoryDataStore() : this("127.0.0.1", "cyviRix") { }

        public InMemoryDataStore(string databaseServer, string database)
        {
            DatabaseServer = databaseServer;
            Database = database;
            ExtendedProperties = new PropertyCollection();
        }

        public string Database { get; private set; }
        public string DatabaseServer { get; private set; }
        public PropertyCollection ExtendedProperties { get; private set; }

        /// <summary>
        /// The timeout and removeRowsNotReturned arguments are ignored in this stub, because the
        /// rows are read from memory, whereas against SQL Server the timeout bounds the command.
        /// </summary>
        public IEntityObjectList FetchRows(IObjectStore os, IFetchSpecification fetchSpec, bool removeRowsNotReturned, int timeout)
        {
            var list = fetchSpec.EntityMap.CreateEntityList();
            foreach (var row in Select(fetchSpec))
            {
                var entity = os.ImportRow(row);
                if (entity != null)
                    list.Add(entity);
            }
            return list;
        }

        public IEntityObject FetchRow(IObjectStore os, string tableName, object[] pkvalues, object[] eMapArgs = null)
        {
            DataRow copy;
            lock (sync)
            {
                var row = Table(ObjectContext.EntityMapFactory.GetMap(tableName)).Rows.Find(pkvalues);
                copy = row == null ? null : Copy(row);
            }
            return copy == null ? null : os.ImportRow(copy);
        }

        public int CountRows(IObjectStore objectStore, IFetchSpecification fetchSpec, int timeout)
        {
            return Select(fetchSpec).Count;
        }

        /// <summary>Writes the added, changed and deleted rows (each table named after its entity), then the commands.</summary>
        public SyncRowData SaveChanges(DataSet dataset, IDataStoreCommand[] dscs = null, ICollection<ObjectId> deleteOids = null, int timeout = 30, bool changesOnly = true)
        {
            // Only data store commands are refused here; deleteOids, timeout and changesOnly are
            // ignored in this stub, so rows are written just as their row states say, with none of
            // the time limit a SQL Server command would have.
            if (dscs != null && dscs.Length > 0)
                throw NotSupported("SaveChanges with data store commands (" + string.Join("; ", dscs.Select(c => c.CommandText)) + ")");
            int count = 0;
            lock (sync)
            {
                foreach (DataTable changed in dataset.Tables)
                {
                    var map = ObjectContext.EntityMapFactory.GetMap(changed.TableName);
                    var table = Table(map);
                    foreach (DataRow row in changed.Rows)
                    {
                        var version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
                        var stored = table.Rows.Find(row[map.PrimaryKeyColumn, version]);
                        if (row.RowState == DataRowState.Deleted)
                        {
                            if (stored != null)
                                table.Rows.Remove(stored);
                        }
                        else if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified)
                        {
                            if (stored == null)
                            {
                                stored = table.NewRow();
                                CopyValues(row, stored);
                                table.Rows.Add(stored);
                            }
                            else
                            {
                                CopyValues(row, stored);
                            }
                        }
                        else
                        {
                            continue;
                        }
                        count++;
                    }
                    table.AcceptChanges();
                }
            }
            return new SyncRowData { RowCount = count };
        }

        public IEntityObjectList FetchStoredProcedure(IObjectStore os, string storedProcedure, bool useBusinessObjects = false, int timeout = -1, bool removeRowsNotReturned = false, params object[] parameters)
        {
            throw NotSupported("stored procedure " + storedProcedure);
        }

        public DataSet FetchDataSet(string storedProcedure, params object[] parameters)
        {
            throw NotSupported("stored procedure " + storedProcedure);
        }

        public DataSet FetchDataSet(string storedProcedure, int timeout = -1, params object[] parameters)
        {
            throw NotSupported("stored procedure " + storedProcedure);
        }

        public int ExecuteNonQuery(params IDataStoreCommand[] dscs)
        {
            throw NotSupported("ExecuteNonQuery " + string.Join("; ", dscs.Select(c => c.CommandText)));
        }

        public object ExecuteScalar(IDataStoreCommand dsc)
        {
            throw NotSupported("ExecuteScalar " + dsc.CommandText);
        }

        /// <summary>
        /// Gives back this very store instead of a new instance, as ICloneable.Clone normally
        /// would, so every clone shares the stored tables and the lock.
        /// </summary>
        public object Clone()
        {
            return this;
        }

        /// <summary>
        /// Nothing is released here: no connection is held, and the stored rows stay for later
        /// contexts.
        /// </summary>
        public void Dispose()
        {
        }

        static NotSupportedException NotSupported(string call)
        {
            return new NotSupportedException("SQL Server is needed for " + call + "; the in-memory data store has no SQL.");
        }

        DataTable Table(IEntityMap map)
        {
            var table = tables.Tables[map.TableName];
            if (table == null)
            {
                table = map.CreateTable();
                tables.Tables.Add(table);
            }
            return table;
        }

        /// <summary>Copies of the stored rows that match, so contexts never share a row with the store.</summary>
        List<DataRow> Select(IFetchSpecification fetchSpec)
        {
            lock (sync)
            {
                var table = Table(fetchSpec.EntityMap);
                // A join's table and its row readers are resolved once per fetch, not again for every row.
                var joinRows = FetchSpecification.JoinRowsOnce(join => Table(ObjectContext.EntityMapFactory.GetMap(join)).Rows.Cast<DataRow>()
                    .Select(r => (Func<string, object>)(path => PathValue(r, path))));
                return table.Rows.Cast<DataRow>().Where(row => FetchSpecification.Matches(fetchSpec, path => PathValue(row, path), joinRows)).Select(Copy).ToList();
            }
        }

        static DataRow Copy(DataRow row)
        {
            var copy = row.Table.Clone().NewRow();
            copy.ItemArray = row.ItemArray;
            return copy;
        }

        static void CopyValues(DataRow from, DataRow to)
        {
            foreach (DataColumn column in to.Table.Columns)
                if (from.Table.Columns.Contains(column.ColumnName))
                    to[column] = from[column.ColumnName];
        }

        /// <summary>A column of the row, or a dotted path through the row's to-one relations (Visit.Patient.PersonUid), or an
        /// attribute of a column that keeps a value object as XML (Address.Zip).</summary>
        object PathValue(DataRow row, string path)
        {
            var parts = path.Split('.');
            for (int i = 0; i < parts.Length - 1 && row != null; i++)
            {
                var map = ObjectContext.EntityMapFactory.GetMap(row.Table.TableName);
                var relation = map.GetRelationInfo(parts[i]);
                if (relation == null && i == parts.Length - 2 && row.Table.Columns.Contains(parts[i]))
                {
                    var xml = row[parts[i]] as string;
                    return string.IsNullOrEmpty(xml) ? null : XElement.Parse(xml).Attribute(parts[i + 1])?.Value;
                }
                if (relation == null)
                {
                    row = row.Table.Columns.Contains(parts[i] + "Uid") ? Table(ObjectContext.EntityMapFactory.GetMap(parts[i])).Rows.Find(row[parts[i] + "Uid"]) : null;
                }
                else if (relation.Kind == RelationKind.ToOne)
                {
                    var key = row[relation.ForeignKeyColumn];
                    row = key == DBNull.Value ? null : Table(relation.RelatedMap).Rows.Find(key);
                }
                else
                {
                    var key = row[map.PrimaryKeyColumn];
                    row = Table(relation.RelatedMap).Rows.Cast<DataRow>().FirstOrDefault(r => Equals(r[relation.ForeignKeyColumn], key));
                }
            }
            return row == null ? null : row[parts[parts.Length - 1]];
        }
    }
}
