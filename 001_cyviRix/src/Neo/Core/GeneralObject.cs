using System;
using System.Data;

namespace Neo.Core
{
    /// <summary>
    /// An object over one DataRow of its context (the base of every entity, see <see cref="EntityObject"/>): its
    /// context, row, key and property access by name.
    /// </summary>
    public class GeneralObject
    {
        public ObjectContext Context { get; private set; }
        public DataRow Row { get; private set; }
        public IEntityMap EntityMap { get { return ObjectContext.EntityMapFactory.GetMap(GetType()); } }
        public bool IsDeleted { get { return Row.RowState == DataRowState.Deleted || Row.RowState == DataRowState.Detached; } }
        /// <summary>True when the object's row is no longer in its context's table (a new object deleted before it was saved).</summary>
        public bool IsDetached { get { return Row.RowState == DataRowState.Detached; } }
        public DataRowState RowState { get { return Row.RowState; } }
        public bool HasChanges { get { return Row.RowState != DataRowState.Unchanged; } }
        public object PrimaryKey { get { return ReadRaw(EntityMap.PrimaryKeyColumn); } }
        public object[] PrimaryKeyValues { get { return new[] { PrimaryKey }; } }
        public string[] PrimaryKeyColumns { get { return EntityMap.PrimaryKeyColumns; } }
        public object GetPrimaryKeyValue() { return PrimaryKey; }
        public T GetPrimaryKeyValue<T>() { return (T)ObjectContext.ConvertTo(PrimaryKey, typeof(T)); }

        internal void Attach(ObjectContext context, DataRow row)
        {
            Context = context;
            Row = row;
        }

        public object GetProperty(string propertyName)
        {
            var prop = GetType().GetProperty(propertyName);
            return prop != null ? prop.GetValue(this, null) : NullToNull(ReadRaw(propertyName));
        }

        public void SetProperty(string propertyName, object value)
        {
            var prop = GetType().GetProperty(propertyName);
            if (prop != null && prop.CanWrite)
                prop.SetValue(this, value == DBNull.Value ? null : ObjectContext.ConvertTo(value, prop.PropertyType), null);
            else
                WriteRaw(propertyName, value);
        }

        /// <summary>The property as T; a to-many relation read as its typed relation class (e.g. RelPersonRaceRelation).</summary>
        public T GetProperty<T>(string propertyName)
        {
            var value = GetProperty(propertyName);
            var relation = value as IRelatedObjectList;
            return relation != null && !(value is T) ? (T)relation.As(typeof(T)) : (T)ObjectContext.ConvertTo(value, typeof(T));
        }

        /// <summary>Sets the property unless it already holds the value; true when it changed.</summary>
        public bool SetPropertyIfDifferent(string propertyName, object value)
        {
            var prop = GetType().GetProperty(propertyName);
            var type = prop != null ? prop.PropertyType : Row.Table.Columns[propertyName].DataType;
            var converted = value == null || value == DBNull.Value ? null : ObjectContext.ConvertTo(value, type);
            if (Equals(NullToNull(GetProperty(propertyName)), converted))
                return false;
            SetProperty(propertyName, converted);
            return true;
        }

        public bool IsDBNullValue(string column)
        {
            return ReadRaw(column) == DBNull.Value;
        }

        public bool IsNull(string column)
        {
            return IsDBNullValue(column);
        }

        public override string ToString()
        {
            return GetType().Name + " " + (Row == null ? "" : Convert.ToString(PrimaryKey));
        }

        internal object ReadRaw(string column)
        {
            if (Row.RowState == DataRowState.Deleted)
                return Row[column, DataRowVersion.Original];
            return Row.RowState == DataRowState.Detached && !Row.HasVersion(DataRowVersion.Default) ? DBNull.Value : Row[column];
        }

        internal void WriteRaw(string column, object value)
        {
            var col = Row.Table.Columns[column];
            var stored = ObjectContext.ToStored(value, col.DataType);
            if (Equals(Row[column], stored))
                return;
            bool isKey = Context != null && string.Equals(column, EntityMap.PrimaryKeyColumn, StringComparison.OrdinalIgnoreCase);
            object key = isKey ? Row[column] : null;
            Row[column] = stored;
            // A new object given its key afterwards (raw.Attachment = attachment, where the key is AttachmentUid) is found under it.
            if (isKey)
                Context.Rekey(EntityMap, key, this);
        }

        static object NullToNull(object value)
        {
            return value == DBNull.Value ? null : value;
        }
    }
}
