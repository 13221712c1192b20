using System;
using System.Collections.Generic;
using System.Data;

namespace Neo.Core
{
    /// <summary>Where contexts fetch from and save to (SQL Server in the product).</summary>
    public interface IDataStore : IDisposable, ICloneable
    {
        string Database { get; }
        string DatabaseServer { get; }
        PropertyCollection ExtendedProperties { get; }
        /// <summary>Loads the rows matching <paramref name="fetchSpec"/> into <paramref name="os"/> and returns their objects.</summary>
        IEntityObjectList FetchRows(IObjectStore os, IFetchSpecification fetchSpec, bool removeRowsNotReturned, int timeout);
        /// <summary>Loads the row with the given primary key into <paramref name="os"/>; null when there is none.</summary>
        IEntityObject FetchRow(IObjectStore os, string tableName, object[] pkvalues, object[] eMapArgs = null);
        int CountRows(IObjectStore objectStore, IFetchSpecification fetchSpec, int timeout);
        /// <summary>Saves the added, changed and deleted rows of <paramref name="dataset"/>, then runs <paramref name="dscs"/>.</summary>
        SyncRowData SaveChanges(DataSet dataset, IDataStoreCommand[] dscs = null, ICollection<ObjectId> deleteOids = null, int timeout = 30, bool changesOnly = true);
        IEntityObjectList FetchStoredProcedure(IObjectStore os, string storedProcedure, bool useBusinessObjects = false, int timeout = -1, bool removeRowsNotReturned = false, params object[] parameters);
        DataSet FetchDataSet(string storedProcedure, params object[] parameters);
        DataSet FetchDataSet(string storedProcedure, int timeout = -1, params object[] parameters);
        int ExecuteNonQuery(params IDataStoreCommand[] dscs);
        object ExecuteScalar(IDataStoreCommand dsc);
    }

    /// <summary>A SQL command or stored procedure call run by the data store.</summary>
    public interface IDataStoreCommand
    {
        string CommandText { get; }
        CommandType CommandType { get; set; }
        List<IDataParameter> Parameters { get; }
        int Timeout { get; }
    }

    /// <summary>A data store on a SQL Server database.</summary>
    public interface ISqlDataStore : IDataStore
    {
        string DatabaseServer { get; }
        string Database { get; }
    }

    /// <summary>What a data store loads fetched rows into (an object context).</summary>
    public interface IObjectStore
    {
        /// <summary>Loads a row (its table named after its entity) and returns its object; rows changed in the store are kept.</summary>
        IEntityObject ImportRow(DataRow row);
        ObjectTable ObjectTable { get; }
    }

    /// <summary>The result of a save (the rows the data store wrote).</summary>
    public class SyncRowData
    {
        public int RowCount { get; set; }
        /// <summary>Milliseconds the save took.</summary>
        public int Duration { get; set; }
    }

    /// <summary>Identifies one entity object: table name and primary key.</summary>
    [Serializable]
    public class ObjectId
    {
        public ObjectId(string tableName, object primaryKey)
        {
            TableName = tableName;
            PrimaryKey = primaryKey;
        }

        /// <summary>The id of the object over <paramref name="row"/> (a deleted row by its original key).</summary>
        public ObjectId(DataRow row) : this(row.Table.TableName, row[ObjectContext.EntityMapFactory.GetMap(row.Table.TableName).PrimaryKeyColumn, row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Default]) { }

        public ObjectId(IEntityObject entity) : this(entity.EntityMap.TableName, entity.GetPrimaryKeyValue()) { }

        public string TableName { get; private set; }
        public object PrimaryKey { get; private set; }
        public object[] PkValues { get { return new[] { PrimaryKey }; } }

        /// <summary>Two ids of the same table and key are equal (ids are kept in lists and sets).</summary>
        public override bool Equals(object obj)
        {
            var other = obj as ObjectId;
            return other != null && string.Equals(TableName, other.TableName, StringComparison.OrdinalIgnoreCase) && Equals(PrimaryKey, other.PrimaryKey);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(TableName ?? "") ^ (PrimaryKey == null ? 0 : PrimaryKey.GetHashCode());
        }
    }

    [Serializable]
    public class NeoException : Exception
    {
        public NeoException() { }
        public NeoException(string message) : base(message) { }
        public NeoException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>Times a block (using) and traces its duration and the samples taken in it.</summary>
    public sealed class PerformanceTrace : IDisposable
    {
        readonly System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();

        readonly NeoTracing trace;

        public PerformanceTrace(string name) { Name = name; }
        /// <summary>Traces to <paramref name="trace"/> (when its information level is on) rather than to Trace.</summary>
        public PerformanceTrace(NeoTracing trace, string name) : this(name) { this.trace = trace; }
        public string Name { get; private set; }

        public void AddSample(string label)
        {
            Write(Name + " " + label + ": " + stopwatch.ElapsedMilliseconds + " ms");
        }

        public void Dispose()
        {
            stopwatch.Stop();
            Write(Name + ": " + stopwatch.ElapsedMilliseconds + " ms");
        }

        void Write(string text)
        {
            if (trace == null)
                System.Diagnostics.Trace.WriteLine(text);
            else
                trace.TraceInformation("{0}", text);
        }
    }
}
