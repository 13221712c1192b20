// Stand-in for TableDependency.SqlClient (SqlTableDependency<T>), which watches a SQL Server table through
// Service Broker. No SQL Server runs here: the watcher keeps its settings and raises OnChanged when it is
// told of a change (Notify), for the kinds of change it was asked to report.
using System;
using TableDependency.SqlClient.Base.Abstracts;
using TableDependency.SqlClient.Base.Delegates;
using TableDependency.SqlClient.Base.Enums;
using TableDependency.SqlClient.Base.EventArgs;

namespace TableDependency.SqlClient
{
    public class SqlTableDependency<T> : IDisposable where T : class, new()
    {
        public SqlTableDependency(string connectionString, string tableName = null, string schemaName = null, IModelToTableMapper<T> mapper = null, IUpdateOfModel<T> updateOf = null, ITableDependencyFilter filter = null, DmlTriggerType notifyOn = DmlTriggerType.All, bool executeUserPermissionCheck = true, bool includeOldValues = false)
        {
            ConnectionString = connectionString;
            TableName = tableName ?? typeof(T).Name;
            SchemaName = schemaName ?? "dbo";
            NotifyOn = notifyOn;
            IncludeOldValues = includeOldValues;
        }

        public event ChangedEventHandler<T> OnChanged;
        public string ConnectionString { get; }
        public string TableName { get; }
        public string SchemaName { get; }
        public DmlTriggerType NotifyOn { get; }
        public bool IncludeOldValues { get; }
        public bool IsStarted { get; private set; }

        public virtual void Start() { IsStarted = true; }
        public virtual void Stop() { IsStarted = false; }
        public void Dispose() { Stop(); }

        /// <summary>Tells the watcher of a change to its table; raises OnChanged when started and the kind is watched.</summary>
        public void Notify(ChangeType changeType, T entity, T entityOldValues = null)
        {
            DmlTriggerType kind = changeType == ChangeType.Insert ? DmlTriggerType.Insert : changeType == ChangeType.Update ? DmlTriggerType.Update : changeType == ChangeType.Delete ? DmlTriggerType.Delete : DmlTriggerType.None;
            if (!IsStarted || (NotifyOn & kind) == 0) return;
            OnChanged?.Invoke(this, new RecordChangedEventArgs<T>(entity, IncludeOldValues ? entityOldValues : null, changeType));
        }
    }
}

namespace TableDependency.SqlClient.Base.Enums
{
    [Flags]
    public enum DmlTriggerType { None = 0, Insert = 1, Update = 2, Delete = 4, All = Insert | Update | Delete }

    public enum ChangeType { None, Delete, Insert, Update }
}

namespace TableDependency.SqlClient.Base.Abstracts
{
    public interface IModelToTableMapper<T> { }
    public interface IUpdateOfModel<T> { }
    public interface ITableDependencyFilter { }
}

namespace TableDependency.SqlClient.Base.Delegates
{
    public delegate void ChangedEventHandler<T>(object sender, RecordChangedEventArgs<T> e) where T : class, new();
}

namespace TableDependency.SqlClient.Base.EventArgs
{
    /// <summary>Entity comes first: the product reads the first property of these args as the changed row.</summary>
    public class RecordChangedEventArgs<T> : System.EventArgs where T : class, new()
    {
        public RecordChangedEventArgs(T entity, T entityOldValues, TableDependency.SqlClient.Base.Enums.ChangeType changeType) { Entity = entity; EntityOldValues = entityOldValues; ChangeType = changeType; }
        public T Entity { get; }
        public T EntityOldValues { get; }
        public TableDependency.SqlClient.Base.Enums.ChangeType ChangeType { get; }
    }
}
