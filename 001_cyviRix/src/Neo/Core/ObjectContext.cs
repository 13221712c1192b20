/*
 * Keeps entity objects as rows of an ADO.NET DataSet. Each entity map gets one DataTable, created
 * on first use, plus a parallel dictionary from primary key to the wrapping EntityObject, so
 * lookups by key skip a table scan. Rows enter through CreateObject or ImportRow and leave through
 * DeleteObject or AcceptChanges/RejectChanges, and every one of these paths keeps the dictionary
 * in step with the table. SaveChanges sends changed rows and queued commands to the data store, or
 * a child context copies them into its parent's rows, then accepts the changes so both structures
 * start clean. ConvertTo, ToStored and PathValue translate between typed values, column values and
 * dotted paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Neo.Core.Util;

namespace Neo.Core
{
    /// <summary>
    /// Holds entity objects in an ADO.NET DataSet, one DataTable per entity map, each object over one DataRow.
    /// What it does not hold it fetches from its data store (or, for a child context, from its parent); it tracks
    /// changes and saves them back (a child saves into its parent).
    /// </summary>
    public partial class ObjectContext : IObjectStore, IDisposable
    {
        /// <summary>The store of contexts created without one (set once by the start).</summary>
        public static IDataStore DefaultDataStore { get; set; }

        public static IEntityMapFactory EntityMapFactory { get { return DefaultEntityMapFactory.SharedInstance; } }

        readonly ObjectContext parent;
        /// <summary>
        /// Table name (case-insensitive) to primary key to wrapper. Deleted objects stay here under
        /// their original key until AcceptChanges or RejectChanges detaches their rows and
        /// DropDetached removes them.
        /// </summary>
        readonly Dictionary<string, Dictionary<object, EntityObject>> objects = new Dictionary<string, Dictionary<object, EntityObject>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Types recorded through MarkAsLoaded; only Clear empties it besides UnMarkAsLoaded.
        /// </summary>
        readonly HashSet<Type> loadedTypes = new HashSet<Type>();
        readonly HashSet<string> fetchedRelations = new HashSet<string>();

        /// <summary>
        /// DefaultDataStore is read once, here, so changing it later leaves contexts already built
        /// on their old store.
        /// </summary>
        public ObjectContext() : this(DefaultDataStore) { }

        public ObjectContext(IDataStore dataStore)
        {
            DbDataStore = dataStore;
            DataSet = new DataSet("ObjectContext");
            ExtendedProperties = new PropertyCollection();
            DataStoreCommands = new List<IDataStoreCommand>();
        }

        /// <summary>A child context: fetches from <paramref name="parentContext"/> and saves into it.</summary>
        public ObjectContext(ObjectContext parentContext, bool copyParentObjects) : this(parentContext.DbDataStore)
        {
            // Setting the parent makes SaveChanges write into that context instead of the store.
            // With copyParentObjects every parent object is imported as an unchanged row; the
            // ToList snapshot keeps the parent's dictionaries from being enumerated while rows are
            // imported.
            parent = parentContext;
            if (copyParentObjects)
                foreach (var entity in parentContext.AllObjects().ToList())
                    ImportRow(entity.Row);
        }

        public DataSet DataSet { get; private set; }
        public IDataStore DbDataStore { get; private set; }
        public PropertyCollection ExtendedProperties { get; private set; }
        /// <summary>Commands run by the data store in the same save, after the rows.</summary>
        public List<IDataStoreCommand> DataStoreCommands { get; private set; }
        public ObjectContext Parent { get { return parent; } }
        public bool IsDisposed { get; private set; }
        /// <summary>
        /// Queued commands count as changes, so a save with no changed rows still reaches the store
        /// to run them.
        /// </summary>
        public bool HasChanges { get { return DataSet.HasChanges() || DataStoreCommands.Count > 0; } }
        /// <summary>
        /// A new wrapper on each access; it holds nothing but this context.
        /// </summary>
        public ObjectTable ObjectTable { get { return new ObjectTable(this); } }

        /// <summary>The server and database of the data store (for connections opened beside the context).</summary>
        public (string Server, string Database) GetNames()
        {
            return (Store.DatabaseServer, Store.Database);
        }

        public ObjectContext CreateSiblingContext()
        {
            return new ObjectContext(DbDataStore);
        }

        public ObjectContext CreateChildContext()
        {
            return new ObjectContext(this, false);
        }

        /// <summary>A child context; <paramref name="name"/> names the caller for traces.</summary>
        public ObjectContext CreateChildContext(string name)
        {
            return CreateChildContext();
        }

        /// <summary>A child context while this one has unsaved changes (disposed with the scope), else this context itself.</summary>
        public ContextScope CreateChildContextIfNecessary(string caller)
        {
            // With pending edits here, the caller gets a fresh child owned by the scope, so its
            // work stays apart from those edits until it saves the child into this context.
            // Otherwise the caller works in this context directly and disposing the scope leaves
            // it open.
            return HasChanges ? new ContextScope(CreateChildContext(), true) : new ContextScope(this, false);
        }

        public Lazy<ObjectContext> ToStaticLazy()
        {
            // The lazy value is always this same instance; nothing is created on first access.
            return new Lazy<ObjectContext>(() => this);
        }

        // ---- objects held ----

        internal IEnumerable<EntityObject> AllObjects()
        {
            // Includes objects whose rows are deleted but not yet accepted.
            return objects.Values.SelectMany(d => d.Values);
        }

        IEnumerable<EntityObject> LocalObjects(IEntityMap map)
        {
            Dictionary<object, EntityObject> table;
            // Deleted objects are filtered out, and ToList gives a copy, so callers may create or
            // delete objects while iterating. A table never used here gives an empty list without
            // creating the table.
            return objects.TryGetValue(map.TableName, out table) ? table.Values.Where(e => !e.IsDeleted).ToList() : new List<EntityObject>();
        }

        DataTable TableFor(IEntityMap map)
        {
            // The DataTable and its key dictionary are created together, so Find, Wrap and
            // ImportRow can index objects[map.TableName] without checking.
            var table = DataSet.Tables[map.TableName];
            if (table == null)
            {
                table = map.CreateTable();
                DataSet.Tables.Add(table);
                objects[map.TableName] = new Dictionary<object, EntityObject>();
            }
            return table;
        }

        EntityObject Wrap(IEntityMap map, DataRow row)
        {
            // The object type needs a parameterless constructor. The new wrapper replaces any
            // entry already held under the same key.
            var entity = (EntityObject)Activator.CreateInstance(map.ObjectType);
            entity.Attach(this, row);
            objects[map.TableName][KeyOf(map, row)] = entity;
            return entity;
        }

        internal void Rekey(IEntityMap map, object oldKey, GeneralObject entity)
        {
            Dictionary<object, EntityObject> table;
            // Called after a key change: the entry moves from the old key to the row's current key
            // only if the old key was indexed, and a DBNull old key is never indexed, so nothing
            // moves.
            if (oldKey != DBNull.Value && objects.TryGetValue(map.TableName, out table) && table.Remove(oldKey))
                table[KeyOf(map, entity.Row)] = (EntityObject)entity;
        }

        static object KeyOf(IEntityMap map, DataRow row)
        {
            // A deleted row's current values can't be read, so its key comes from the Original
            // version, the same key it was indexed under.
            return row.RowState == DataRowState.Deleted ? row[map.PrimaryKeyColumn, DataRowVersion.Original] : row[map.PrimaryKeyColumn];
        }

        EntityObject Find(IEntityMap map, object primaryKey)
        {
            TableFor(map);
            EntityObject entity;
            // For an object[] key only the first element is used. The key is converted to the
            // map's key type, so a key given as text finds an entry stored under a Guid. A null
            // converted key yields no object.
            primaryKey = ConvertTo(primaryKey is object[] ? ((object[])primaryKey)[0] : primaryKey, map.GetPropertyType(map.PrimaryKeyColumn));
            return primaryKey != null && objects[map.TableName].TryGetValue(primaryKey, out entity) ? entity : null;
        }

        /// <summary>Loads a row read from the store or a parent into this context; rows changed here are kept as they are.</summary>
        public IEntityObject ImportRow(DataRow source)
        {
            var map = EntityMapFactory.GetMap(source.Table.TableName);
            // A deleted source row has no current values, so all reads go through its Original
            // version.
            var version = source.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Default;
            var existing = Find(map, source[map.PrimaryKeyColumn, version]);
            // Rows added, modified or deleted here win over incoming data; a locally deleted one
            // is reported as null rather than revived.
            if (existing != null && existing.Row.RowState != DataRowState.Unchanged)
                return existing.IsDeleted ? null : existing;
            var row = existing != null ? existing.Row : TableFor(map).NewRow();
            // Only columns both tables share are copied, so the source may have fewer or extra
            // columns.
            foreach (DataColumn column in row.Table.Columns)
                if (source.Table.Columns.Contains(column.ColumnName))
                    row[column] = source[column.ColumnName, version];
            if (existing == null)
                row.Table.Rows.Add(row);
            // Marks the imported values as the baseline, so they aren't saved again as changes.
            row.AcceptChanges();
            // An existing wrapper is reused, so references callers already hold see the refreshed
            // values.
            return existing ?? Wrap(map, row);
        }

        // ---- create and delete ----

        public T CreateObject<T>() { return (T)CreateObject(typeof(T), Guid.NewGuid()); }
        public T CreateObject<T>(object primaryKey) { return (T)CreateObject(typeof(T), primaryKey); }
        public T CreateObject<T>(Type type, object primaryKey) { return (T)CreateObject(type, primaryKey); }
        public IEntityObject CreateObject(Type type) { return CreateObject(type, Guid.NewGuid()); }

        public IEntityObject CreateObject(Type type, object primaryKey)
        {
            var map = EntityMapFactory.GetMap(type);
            var row = TableFor(map).NewRow();
            // The key is always converted to Guid, whatever the map's key type; an object[] key
            // contributes its first element.
            row[map.PrimaryKeyColumn] = ConvertTo(primaryKey is object[] ? ((object[])primaryKey)[0] : primaryKey, typeof(Guid));
            row.Table.Rows.Add(row);
            return Wrap(map, row);
        }

        public void DeleteObject(IEntityObject entity)
        {
            // Deleting twice, or deleting a row not in a table, does nothing.
            if (entity.Row.RowState == DataRowState.Deleted || entity.Row.RowState == DataRowState.Detached)
                return;
            var map = entity.EntityMap;
            // The key is read first because deleting an added row detaches it at once, after which
            // its values can no longer be read.
            var key = KeyOf(map, entity.Row);
            entity.Row.Delete();
            // Only a never-saved (added) row detaches on Delete, so only it leaves the index now;
            // other rows stay as Deleted until a save or reject.
            if (entity.Row.RowState == DataRowState.Detached)
                objects[map.TableName].Remove(key);
        }

        // ---- change tracking ----

        public void AcceptChanges()
        {
            // Accepting turns deleted rows into detached ones, which DropDetached then removes
            // from the index.
            DataSet.AcceptChanges();
            DataStoreCommands.Clear();
            DropDetached();
        }

        public void RejectChanges()
        {
            // Rejecting detaches added rows and restores deleted ones, so added objects leave the
            // index and deleted ones return to normal use.
            DataSet.RejectChanges();
            DataStoreCommands.Clear();
            DropDetached();
        }

        void DropDetached()
        {
            foreach (var table in objects.Values)
                foreach (var key in table.Where(p => p.Value.Row.RowState == DataRowState.Detached).Select(p => p.Key).ToList())
                    table.Remove(key);
        }

        public void Clear()
        {
            // Rows go first, then the tables themselves; TableFor recreates a table on next use,
            // and handlers registered on the old tables no longer fire.
            DataSet.Clear();
            DataSet.Tables.Clear();
            objects.Clear();
            loadedTypes.Clear();
            fetchedRelations.Clear();
            DataStoreCommands.Clear();
        }

        public void SaveChanges(bool bypassBusinessRules = false, int timeout = 30, string auditDescription = null, Guid? patientUid = null)
        {
            // The audit properties are set before the change check, so they stay set when there is
            // nothing to save.
            if (auditDescription != null)
                ExtendedProperties["AuditDescription"] = auditDescription;
            if (patientUid != null)
                ExtendedProperties["AuditPatientUid"] = patientUid.Value;
            if (!HasChanges)
                return;
            if (parent != null)
            {
                // A child's rows and commands go to its parent; nothing reaches the store until
                // the parent saves.
                SaveIntoParent();
            }
            else
            {
                if (DbDataStore == null)
                    throw new NeoException("The object context has no data store to save to.");
                // Entries are copied over the store's own properties; keys already there and not
                // set here are kept.
                foreach (DictionaryEntry property in ExtendedProperties)
                    DbDataStore.ExtendedProperties[property.Key] = property.Value;
                // Deleted objects are passed separately as table-and-key pairs next to the changed
                // rows.
                var deleted = AllObjects().Where(e => e.Row.RowState == DataRowState.Deleted).Select(e => new ObjectId(e.EntityMap.TableName, e.PrimaryKey)).ToList();
                // GetChanges returns null when only commands are queued, so an empty DataSet is
                // sent in that case.
                DbDataStore.SaveChanges(DataSet.GetChanges() ?? new DataSet(), DataStoreCommands.ToArray(), deleted, timeout, true);
            }
            // These per-save audit keys are removed after a save completes; if the store throws,
            // they stay and the changes stay pending.
            foreach (var key in new[] { "AuditType", "AuditDescription", "AuditPatientUid", "NoAudit" })
                ExtendedProperties.Remove(key);
            AcceptChanges();
        }

        void SaveIntoParent()
        {
            // The snapshot lets the parent's CreateObject and DeleteObject run while this
            // context's objects are read.
            foreach (var entity in AllObjects().Where(e => e.Row.RowState != DataRowState.Unchanged).ToList())
            {
                var map = entity.EntityMap;
                var target = parent.Find(map, entity.PrimaryKey);
                if (entity.Row.RowState == DataRowState.Deleted)
                {
                    // A deletion reaches the parent only if the parent holds the object; otherwise
                    // there is nothing there to delete.
                    if (target != null)
                        parent.DeleteObject(target);
                    continue;
                }
                if (target == null)
                    target = (EntityObject)parent.CreateObject(map.ObjectType, entity.PrimaryKey);
                // Every column is copied, unchanged ones too, so the parent row ends with exactly
                // this row's current values.
                foreach (DataColumn column in entity.Row.Table.Columns)
                    target.WriteRaw(column.ColumnName, entity.Row[column]);
            }
            // The commands move to the parent; this context's list is cleared by the AcceptChanges
            // that follows.
            parent.DataStoreCommands.AddRange(DataStoreCommands);
        }

        public void Dispose()
        {
            // Only sets the flag; the DataSet and the registered handlers stay in place.
            IsDisposed = true;
        }

        public void RegisterForColumnChanges(DataColumnChangeEventHandler handler, string tableName, string columnName)
        {
            var table = TableFor(EntityMapFactory.GetMap(tableName));
            // A null or empty column name passes every column change of the table to the handler.
            table.ColumnChanged += (sender, e) =>
            {
                if (string.IsNullOrEmpty(columnName) || e.Column.ColumnName == columnName)
                    handler(sender, e);
            };
        }

        /// <summary>Calls <paramref name="handler"/> when <paramref name="columnName"/> of <paramref name="entity"/>'s row changes.</summary>
        public void RegisterForColumnChanges(ColumnChangeBroker.ColumnChangeHandler handler, string columnName, IEntityObject entity)
        {
            RegisterForColumnChanges((sender, e) =>
            {
                // Rows are compared by reference, so only changes on this entity's own DataRow
                // reach the handler.
                if (e.Row == entity.Row)
                    handler(sender, e);
            }, entity.EntityMap.TableName, columnName);
        }

        public void RegisterForRowChanges(DataRowChangeEventHandler handler, string tableName)
        {
            // The handler stays attached to this table object until Clear replaces the table.
            TableFor(EntityMapFactory.GetMap(tableName)).RowChanged += handler;
        }

        // ---- loaded types ----

        /// <summary>Marks a type as wholly loaded: its fetches are answered from this context alone.</summary>
        public void MarkAsLoaded(Type type) { loadedTypes.Add(type); }
        public void UnMarkAsLoaded(Type type) { loadedTypes.Remove(type); }
        public bool IsLoaded(Type type) { return loadedTypes.Contains(type); }

        // ---- conversions ----

        /// <summary>Converts a stored or given value to <paramref name="type"/> (DBNull and null give the type's default).</summary>
        public static object ConvertTo(object value, Type type)
        {
            // With no target type only DBNull changes, becoming null.
            if (type == null || type == typeof(object))
                return value == DBNull.Value ? null : value;
            var plain = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value == DBNull.Value)
                return type == typeof(NeoDate) ? NeoDate.Null : type.IsValueType && plain == type ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            // NeoDate is unwrapped to a nullable DateTime and converted again, so it reaches any
            // type a DateTime can.
            if (value is NeoDate)
                return ConvertTo(((NeoDate)value).ToNullable(), type);
            if (plain == typeof(NeoDate))
                return new NeoDate((DateTime)ConvertTo(value, typeof(DateTime)));
            if (plain.IsEnum)
                return value is string ? Enum.Parse(plain, (string)value, true) : Enum.ToObject(plain, Convert.ChangeType(value, Enum.GetUnderlyingType(plain), CultureInfo.InvariantCulture));
            if (plain == typeof(Guid))
                return value is byte[] ? new Guid((byte[])value) : new Guid(value.ToString());
            if (plain == typeof(bool) && value is string)
            {
                var s = ((string)value).Trim();
                // Only "1" and "true" in any case, with surrounding spaces ignored, give true; any
                // other text gives false.
                return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
            }
            if (plain == typeof(string))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            // Enums are first turned into their underlying number so ChangeType can reach numeric
            // types, and the invariant culture makes "1.5" parse the same on any thread culture.
            return Convert.ChangeType(value is Enum ? Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())) : value, plain, CultureInfo.InvariantCulture);
        }

        /// <summary>The value as kept in a DataTable column of <paramref name="columnType"/>.</summary>
        internal static object ToStored(object value, Type columnType)
        {
            // NeoDate is unwrapped first so the column receives a DateTime or null; null is then
            // kept as DBNull.
            if (value is NeoDate)
                value = ((NeoDate)value).ToNullable();
            return value == null ? DBNull.Value : value == DBNull.Value ? value : ConvertTo(value, columnType);
        }

        /// <summary>The value of a column or of a dotted path through to-one relations (Visit.Patient.PersonUid), ending in a
        /// column's value object's property (Address.Zip).</summary>
        public static object PathValue(IEntityObject entity, string path)
        {
            var parts = path.Split('.');
            for (int i = 0; i < parts.Length - 1 && entity != null; i++)
            {
                // A segment with no relation info but a matching "<segment>Uid" column is followed
                // by looking up that key's object, so "Patient.Name" goes through the PatientUid
                // column.
                var relation = entity.EntityMap.GetRelationInfo(parts[i]);
                if (relation == null && entity.EntityMap.HasColumn(parts[i] + "Uid"))
                    entity = entity.Context.GetObjectFromTable(parts[i], entity.Row[parts[i] + "Uid"]);
                else
                {
                    // A non-entity value ends the relation walk: the remaining segments are read
                    // as properties by reflection, and a missing property or a null gives null.
                    var next = entity.GetProperty(parts[i]);
                    if (next != null && !(next is IEntityObject))
                        return parts.Skip(i + 1).Aggregate(next, (owner, name) => owner?.GetType().GetProperty(name)?.GetValue(owner));
                    entity = (IEntityObject)next;
                }
            }
            // A null anywhere along the relation chain makes the whole path null.
            if (entity == null)
                return null;
            var last = parts[parts.Length - 1];
            // The last segment reads a column's raw value when the map has that column, else a
            // property.
            return entity.EntityMap.HasColumn(last) ? ((EntityObject)entity).ReadRaw(last) : entity.GetProperty(last);
        }

        /// <summary>Raised by a data store when a fetched table's columns differ from the entity map's.</summary>
        public delegate void ColumnMismatchHandler(object sender, string command, string columnMismatch, System.Diagnostics.StackTrace stackTrace);

        /// <summary>Flags of a single-object fetch.</summary>
        [Flags]
        public enum LoadRules
        {
            /// <summary>
            /// Several names share each value and so are interchangeable: combining two aliases
            /// sets just one flag. Apart from zero, each value is a single bit.
            /// </summary>
            None = 0,
            Normal = 0,
            Default = 0,
            RegularLoad = 0,
            Expanded = 1,
            Full = 1,
            All = 1,
            PopulateAll = 1,
            IncludeLookups = 1,
            WithDependants = 1,
            Subordinates = 1,
            NoCache = 2,
            FromDatabase = 2,
            ForceReload = 2,
            Refresh = 2,
            ForceAll = 2,
            LoadAllAlways = 2,
            Transactional = 4,
            LocalOnly = 8,
            Cache = 16,
            Cached = 16,
            CacheDBRetrieveOnly = 16,
            IfNotCached = 16,
            GetIfNotLoaded = 16,
            Current = 32,
            CurrentSharedOrNew = 32,
            ReadOnly = 64,
            Minimal = 128,
            Skeleton = 128,
            LoadCore = 128,
            Reference = 128,
            Exception = 256,
            MustExist = 256,
            Strict = 256,
            SuppressErrorIfObjectNotFound = 512,
            AllowUIDLookup = 1024,
            IgnoreFilterForcing = 2048,
            OverWrite = 4096,
            OverrideAssigned = 4096,
            UpdateWithConcurrencyChecks = 8192,
            SyncAll = 16384,
            PostData = 32768,
            SystemDefinedTypes = 65536,
            RowLoadTypeWithoutLocation = 131072,
            LP = 262144,
            Long = 524288
        }
    }

    /// <summary>The objects a context holds, by table.</summary>
    public class ObjectTable
    {
        readonly ObjectContext context;

        internal ObjectTable(ObjectContext context)
        {
            this.context = context;
        }

        /// <summary>The objects of the table held in the context (none fetched).</summary>
        public IEntityObjectList GetObjects(string tableName)
        {
            // Only objects already held in the context are returned; nothing is fetched.
            return context.GetLocalObjects(new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(tableName)));
        }
    }

    /// <summary>The context a caller works in: a child context it disposes, or the caller's own context.</summary>
    public sealed class ContextScope : IDisposable
    {
        readonly bool owned;

        public ContextScope(ObjectContext value, bool owned)
        {
            Value = value;
            this.owned = owned;
        }

        public ObjectContext Value { get; private set; }

        public void Dispose()
        {
            // A borrowed context stays open, since the caller did not create it.
            if (owned)
                Value.Dispose();
        }
    }
}
