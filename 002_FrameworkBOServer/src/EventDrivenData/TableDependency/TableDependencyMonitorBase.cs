/*
 * Common base for the table monitors. Every constructor argument passes straight to
 * SqlTableDependency, which watches one SQL Server table and raises OnChanged with each changed
 * row mapped to T. Subclasses supply the handler that turns those events into reports. The class,
 * new() constraint repeats what the generic base requires so that it can build a T from each row.
 */
using System;
using TableDependency.SqlClient;
using TableDependency.SqlClient.Base.Delegates;
using TableDependency.SqlClient.Base.Abstracts;
using cyviRix.FrameworkBO;
using FrameworkBO.Server.EventDrivenData.TableModels;

namespace FrameworkBO.Server.EventDrivenData.TableDependency
{
    public abstract class TableDependencyMonitorBase<T> : SqlTableDependency<T>
        where T : class, new()
    {
        /// <summary>
        /// Combines the Insert and Delete flags, so a monitor using this value gets no event when
        /// an existing row is updated.
        /// </summary>
        protected const global::TableDependency.SqlClient.Base.Enums.DmlTriggerType DefaultTriggerTypes = global::TableDependency.SqlClient.Base.Enums.DmlTriggerType.Insert | global::TableDependency.SqlClient.Base.Enums.DmlTriggerType.Delete;

        public TableDependencyMonitorBase(string connectionString = null, string tableName = null, string schemaName = null, IModelToTableMapper<T> mapper = null, IUpdateOfModel<T> updateOf = null, ITableDependencyFilter filter = null, global::TableDependency.SqlClient.Base.Enums.DmlTriggerType notifyOn = global::TableDependency.SqlClient.Base.Enums.DmlTriggerType.Update, bool executeUserPermissionCheck = false, bool includeOldValues = false)
            : base(connectionString, tableName, schemaName, mapper, updateOf, filter, notifyOn, executeUserPermissionCheck, includeOldValues)
        
        {
        }

        /// <summary>
        /// The signature matches the OnChanged event's delegate, so a subclass can attach its
        /// override with += in its own constructor.
        /// </summary>
        protected abstract void OnDataChangedHandler(Object sender, global::TableDependency.SqlClient.Base.EventArgs.RecordChangedEventArgs<T> e);
    }
}
