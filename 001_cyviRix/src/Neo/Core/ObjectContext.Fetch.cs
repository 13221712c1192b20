/*
 * Answers the reads of an object context: by primary key, by fetch specification, by relation, and
 * through stored procedures or SQL commands. A read by key or specification looks in this context
 * first. Unless the read is restricted to local objects or the type is marked loaded, it then asks
 * the parent context, importing the rows it finds, or the database store. Specification fetches
 * always take their final answer from GetLocalObjects, so the store only fills the context, and
 * objects added, edited or deleted here shape the result. Stored procedures and commands skip the
 * context and need a store; without one they throw NeoException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Neo.Database;

namespace Neo.Core
{
    public partial class ObjectContext
    {
        // ---- by primary key ----

        public T GetObject<T>(object primaryKey) { return (T)GetObject(typeof(T), primaryKey); }

        /// <summary>By primary key, with the relations to load along (spans); related objects are fetched when first read.</summary>
        public T GetObject<T>(Guid primaryKey, params string[] spans) { return GetObject<T>((object)primaryKey); }

        /// <summary>
        /// Uses LoadRules.Normal, so a local object is returned without a store round trip.
        /// </summary>
        public IEntityObject GetObject(Type type, object primaryKey)
        {
            return GetObject(EntityMapFactory.GetMap(type), primaryKey, LoadRules.Normal);
        }

        IEntityObject GetObject(IEntityMap map, object primaryKey, LoadRules rules)
        {
            // A null or DBNull key returns null without any lookup.
            if (primaryKey == null || primaryKey == DBNull.Value)
                return null;
            var local = Find(map, primaryKey);
            if (local != null)
            {
                // A local object is returned unless NoCache is set and its row is unchanged. So
                // NoCache refetches only unchanged rows, and local edits are kept. An object
                // deleted here gives null instead of being fetched again.
                if ((rules & LoadRules.NoCache) == 0 || local.Row.RowState != DataRowState.Unchanged)
                    return local.IsDeleted ? null : local;
            }
            // LocalOnly stops after the local lookup, and a type marked loaded has nothing more to
            // fetch.
            if ((rules & LoadRules.LocalOnly) != 0 || IsLoaded(map.ObjectType))
                return null;
            // For an object[] key only the first element is used: new object[] { id, 2 } looks up
            // id alone.
            var keys = new[] { primaryKey is object[] ? ((object[])primaryKey)[0] : primaryKey };
            if (parent != null)
            {
                var found = parent.GetObject(map, keys[0], rules);
                // The parent applies the same rules along its own chain; the row it finds is
                // brought into this context with ImportRow.
                return found == null ? null : ImportRow(found.Row);
            }
            // With no parent and no store, the object is reported as not found.
            return DbDataStore == null ? null : DbDataStore.FetchRow(this, map.TableName, keys);
        }

        public T GetObjectFromTable<T>(object primaryKey) { return GetObjectFromTable<T>(primaryKey, LoadRules.Normal); }
        public T GetObjectFromTable<T>(object primaryKey, LoadRules rules) { return (T)GetObject(EntityMapFactory.GetMap(typeof(T)), primaryKey, rules); }
        public IEntityObject GetObjectFromTable(string tableName, object primaryKey) { return GetObject(EntityMapFactory.GetMap(tableName), primaryKey, LoadRules.Normal); }
        public IEntityObject GetObjectFromTable(string tableName, object primaryKey, object[] entityMapArgs, LoadRules rules) { return GetObject(EntityMapFactory.GetMap(tableName), primaryKey, rules); }

        /// <summary>Reads the object anew from the store (local changes to it are dropped).</summary>
        public IEntityObject ReloadObjectFromTable(string tableName, object primaryKey)
        {
            var map = EntityMapFactory.GetMap(tableName);
            var local = Find(map, primaryKey);
            // RejectChanges on an added DataRow would remove the row, so new unsaved objects are
            // left alone. Every other row goes back to its original values and the Unchanged
            // state, which lets the NoCache lookup below go on to the store.
            if (local != null && local.Row.RowState != DataRowState.Added)
                local.Row.RejectChanges();
            return GetObject(map, primaryKey, LoadRules.NoCache);
        }

        /// <summary>
        /// LocalOnly means this only searches the context.
        /// </summary>
        public T GetLocalObject<T>(object primaryKey) { return (T)GetObject(EntityMapFactory.GetMap(typeof(T)), primaryKey, LoadRules.LocalOnly); }
        public T GetLocalObject<T>(IFetchSpecification fetchSpec) { return GetLocalObjects<T>(fetchSpec).FirstOrDefault(); }
        public IEntityObject GetLocalObject(Type type, object primaryKey) { return GetObject(EntityMapFactory.GetMap(type), primaryKey, LoadRules.LocalOnly); }
        public T GetLocalObject<T>(FetchSpecification<T> fetchSpec) { return GetLocalObjects<T>(fetchSpec).FirstOrDefault(); }
        public IEntityObject GetLocalObject(IFetchSpecification fetchSpec) { return (IEntityObject)GetLocalObjects(fetchSpec).Cast<object>().FirstOrDefault(); }
        /// <summary>
        /// Picks the map from the row's table name and searches only this context.
        /// </summary>
        public IEntityObject GetObjectForRow(DataRow row) { var map = EntityMapFactory.GetMap(row.Table.TableName); return Find(map, KeyOf(map, row)); }

        // ---- by fetch specification ----

        public IEntityObjectList GetObjects(IFetchSpecification fetchSpec) { return GetObjects(fetchSpec, false, GetObjectsRules.Default, 30); }
        public IEntityObjectList GetObjects(IFetchSpecification fetchSpec, bool replace) { return GetObjects(fetchSpec, replace, GetObjectsRules.Default, 30); }
        public IEntityObjectList GetObjects(IFetchSpecification fetchSpec, int timeout) { return GetObjects(fetchSpec, false, GetObjectsRules.Default, timeout); }

        /// <summary>
        /// Fetches the matching rows from the store (or parent) unless the type is marked loaded, then answers from this
        /// context, so that objects created, changed or deleted here count as they are now. <paramref name="replace"/>
        /// drops local changes to the fetched objects first.
        /// </summary>
        public IEntityObjectList GetObjects(IFetchSpecification fetchSpec, bool replace, GetObjectsRules rules, int timeout = 30)
        {
            var map = fetchSpec.EntityMap;
            // LocalOnly, or a type marked loaded, skips the whole fetch and leaves only the local
            // answer.
            if ((rules & GetObjectsRules.LocalOnly) == 0 && !IsLoaded(map.ObjectType))
            {
                if (replace)
                {
                    // Built once here and shared by every Matches call in the filter below.
                    var joinRows = JoinRows();
                    // Modified and deleted objects are tested against their original values, which
                    // is what the store still holds. For example, an object changed here from
                    // Active to Closed is still reverted by a specification asking for Active.
                    // ToList finishes the filter before RejectChanges alters any row state.
                    foreach (var entity in AllLocal(map).Where(e => e.Row.RowState == DataRowState.Modified || e.Row.RowState == DataRowState.Deleted).Where(e => Matches(fetchSpec, e, true, joinRows)).ToList())
                        entity.Row.RejectChanges();
                }
                // The parent gets the same replace flag and rules, so the whole chain is
                // refreshed; each row it returns is imported one at a time.
                if (parent != null)
                    foreach (IEntityObject entity in parent.GetObjects(fetchSpec, replace, rules, timeout))
                        ImportRow(entity.Row);
                else if (DbDataStore != null)
                    DbDataStore.FetchRows(this, fetchSpec, false, timeout);
            }
            // The answer always comes from the context, after any fetch has filled it.
            return GetLocalObjects(fetchSpec);
        }

        public IEntityObjectList<T> GetObjects<T>(IFetchSpecification fetchSpec) { return (IEntityObjectList<T>)GetObjects(fetchSpec); }
        public IEntityObjectList<T> GetObjects<T>(FetchSpecification<T> fetchSpec) { return (IEntityObjectList<T>)GetObjects((IFetchSpecification)fetchSpec); }
        public IEntityObjectList<T> GetObjects<T>(FetchSpecification<T> fetchSpec, bool replace) { return (IEntityObjectList<T>)GetObjects((IFetchSpecification)fetchSpec, replace); }
        public T GetObject<T>(FetchSpecification<T> fetchSpec) { return (T)GetObject((IFetchSpecification)fetchSpec); }
        public IEntityObjectList<T> GetLocalObjects<T>(FetchSpecification<T> fetchSpec) { return (IEntityObjectList<T>)GetLocalObjects((IFetchSpecification)fetchSpec); }
        public IEntityObjectList ReplaceObjects(IFetchSpecification fetchSpec) { return GetObjects(fetchSpec, true); }

        public IEntityObject GetObject(IFetchSpecification fetchSpec) { return GetObject(fetchSpec, GetObjectsRules.Default); }
        public T GetObject<T>(IFetchSpecification fetchSpec) { return (T)GetObject(fetchSpec); }
        /// <summary>
        /// The first object of the sorted and limited local list, or null when nothing matches.
        /// </summary>
        public IEntityObject GetObject(IFetchSpecification fetchSpec, GetObjectsRules rules) { return (IEntityObject)GetObjects(fetchSpec, false, rules, 30).Cast<object>().FirstOrDefault(); }

        /// <summary>
        /// Runs the full fetch and counts the objects that come back; no separate count query runs.
        /// </summary>
        public int CountObjects(IFetchSpecification fetchSpec) { return GetObjects(fetchSpec).Count; }

        /// <summary>The objects of this context that match, sorted and limited as the specification says.</summary>
        public IEntityObjectList GetLocalObjects(IFetchSpecification fetchSpec)
        {
            var map = fetchSpec.EntityMap;
            var joinRows = JoinRows();
            // Passing false makes Matches use current values, so edits made here decide
            // membership.
            IEnumerable<EntityObject> found = LocalObjects(map).Where(e => Matches(fetchSpec, e, false, joinRows));
            if (fetchSpec.SortOrderings != null && fetchSpec.SortOrderings.Length > 0)
                found = found.OrderBy(e => e, PropertyComparer.Combine<EntityObject>(fetchSpec.SortOrderings));
            // Zero or a negative number means no limit. The limit is applied after sorting, so a
            // limit of 1 with a descending date ordering keeps the latest object.
            if (fetchSpec.FetchLimit > 0)
                found = found.Take(fetchSpec.FetchLimit);
            // The map creates the list type, so that callers such as GetLocalObjects<T> can cast
            // it to IEntityObjectList<T>.
            var list = map.CreateEntityList();
            foreach (var entity in found)
                list.Add(entity);
            return list;
        }

        public IEntityObjectList<T> GetLocalObjects<T>(IFetchSpecification fetchSpec) { return (IEntityObjectList<T>)GetLocalObjects(fetchSpec); }
        public IEntityObjectList<T> GetAllLocalObjects<T>() { return GetLocalObjects<T>(new FetchSpecification(typeof(T))); }

        IEnumerable<EntityObject> AllLocal(IEntityMap map)
        {
            // TableFor runs before the lookup; the dictionary indexer throws if objects has no
            // entry for the table.
            TableFor(map);
            return objects[map.TableName].Values;
        }

        static bool Matches(IFetchSpecification fetchSpec, EntityObject entity, bool original, Func<string, IEnumerable<Func<string, object>>> joinRows)
        {
            // The original value is used only when it is requested, the row has an original
            // version, and the path is a column of the map. Related paths and new rows always use
            // the current value from PathValue.
            return FetchSpecification.Matches(fetchSpec, path => original && entity.Row.HasVersion(DataRowVersion.Original) && entity.EntityMap.HasColumn(path)
                ? entity.Row[path, DataRowVersion.Original]
                : PathValue(entity, path), joinRows);
        }

        /// <summary>The rows of a join's table as this context has them (fetched once per table on first use).</summary>
        Func<string, IEnumerable<Func<string, object>>> JoinRows()
        {
            // Each join table is requested with a specification that has no qualifier, so all of
            // its rows are asked for. The request goes through GetObjects, so local changes count.
            return FetchSpecification.JoinRowsOnce(table => GetObjects(new FetchSpecification(EntityMapFactory.GetMap(table))).Cast<IEntityObject>()
                .Select(e => (Func<string, object>)(path => PathValue(e, path))));
        }

        /// <summary>The objects of <paramref name="type"/> whose <paramref name="fkColumn"/> equals <paramref name="key"/> (fetched once).</summary>
        internal IEnumerable<IEntityObject> GetRelated(Type type, string fkColumn, object key)
        {
            // The column name goes into the format text, and the key is passed as a parameter.
            var spec = new FetchSpecification(type) { Qualifier = Qualifier.Format(fkColumn + " = {0}", key) };
            // Add returns true only the first time it sees a given "type|column|key" string, and
            // only then is the store queried. Later reads search the context alone, so rows that
            // reach the store afterwards are not seen by relation reads in this context.
            if (fetchedRelations.Add(type.Name + "|" + fkColumn + "|" + key))
                return GetObjects(spec).Cast<IEntityObject>();
            return GetLocalObjects(spec).Cast<IEntityObject>();
        }

        // ---- stored procedures and commands (SQL Server only) ----

        public T GetObject<T>(string storedProcedure, params object[] parameters) { return FetchEntityList<T>(storedProcedure, parameters).FirstOrDefault(); }
        public IEntityObjectList GetObjects(string storedProcedure, params object[] parameters) { return FetchEntityList(storedProcedure, parameters); }
        public T FetchObjectGraph<T>(string storedProcedure, params object[] parameters) { return GetObject<T>(storedProcedure, parameters); }
        public IEntityObjectList FetchEntityList(string storedProcedure, params object[] parameters) { return FetchEntityListWithTimeout(storedProcedure, -1, parameters); }
        public IEntityObjectList<T> FetchEntityList<T>(string storedProcedure, params object[] parameters) { return (IEntityObjectList<T>)FetchEntityList(storedProcedure, parameters); }

        public IEntityObjectList FetchEntityListWithTimeout(string storedProcedure, int timeout, params object[] parameters)
        {
            return Store.FetchStoredProcedure(this, storedProcedure, true, timeout, false, parameters);
        }

        /// <summary>
        /// Every command goes through Store, so it needs a data store and throws NeoException
        /// without one.
        /// </summary>
        public object ExecuteScalar(IDataStoreCommand command) { return Store.ExecuteScalar(command); }
        public object ExecuteScalar(string sql) { return ExecuteScalar(new DataStoreCommand(sql)); }
        public object ExecuteScalar(string sql, List<IDataParameter> parameters) { return ExecuteScalar(new DataStoreCommand(sql, parameters)); }
        public int ExecuteNonQuery(params IDataStoreCommand[] commands) { return Store.ExecuteNonQuery(commands); }
        public int ExecuteNonQuery(string sql) { return ExecuteNonQuery(new DataStoreCommand(sql)); }
        public int ExecuteNonQuery(string sql, List<IDataParameter> parameters, int timeout = 30) { return ExecuteNonQuery(new DataStoreCommand(sql, parameters, timeout)); }

        IDataStore Store
        {
            get
            {
                // Throws a NeoException that names the missing store rather than failing later
                // with a NullReferenceException.
                if (DbDataStore == null)
                    throw new NeoException("The object context has no data store.");
                return DbDataStore;
            }
        }
    }
}
