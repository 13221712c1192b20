/*
 * Carries an object context's rows, extended properties and pending data store commands through
 * serialization and puts them into a context again. The constructor copies every row into data
 * through AddRow. The Copy methods snapshot the properties and commands, and the Set methods apply
 * those snapshots later. Objects passed to AddEntityObject are held by reference. CopyLiveRows
 * folds them into data just before serializing or before GetEntityObjects reads data, replacing
 * any earlier copy with the same first key value.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using Neo.Core;

namespace cyviRix.Framework.Context
{
    /// <summary>
    /// Moving a context's objects to another process and back (ObjectContextSave): the rows with their states, the
    /// context's extended properties and its pending data store commands. Objects added one by one are copied
    /// when the serializer is serialized or read, so later changes to them go along.
    /// </summary>
    public partial class EntityObjectSerializer
    {
        /// <summary>
        /// Stays null until CopyExtendedProperties runs; while it is null, SetExtendedProperties
        /// changes nothing.
        /// </summary>
        private Hashtable extendedProperties;
        private List<IDataStoreCommand> dataStoreCommands;

        /// <summary>
        /// Not written as it stands: OnSerializing first copies these rows into data, so they
        /// travel as they were at that moment.
        /// </summary>
        [System.NonSerialized]
        private List<DataRow> liveRows;

        /// <summary>All rows of the context, with their states (added, modified, deleted).</summary>
        public EntityObjectSerializer(ObjectContext objectContext)
        {
            foreach (DataTable table in objectContext.DataSet.Tables)
            {
                foreach (DataRow row in table.Rows)
                {
                    AddRow(row);
                }
            }
        }

        public void CopyExtendedProperties(ObjectContext objectContext)
        {
            // The Hashtable constructor copies the entries into a new table, but the values
            // themselves are shared with the context.
            extendedProperties = new Hashtable(objectContext.ExtendedProperties);
        }

        public void SetExtendedProperties(ObjectContext objectContext)
        {
            if (extendedProperties == null)
            {
                return;
            }
            foreach (DictionaryEntry entry in extendedProperties)
            {
                // Writes through the indexer, so carried keys replace existing ones and keys
                // absent from the snapshot stay as they are.
                objectContext.ExtendedProperties[entry.Key] = entry.Value;
            }
        }

        public void CopyDataStoreCommands(ObjectContext objectContext)
        {
            dataStoreCommands = new List<IDataStoreCommand>(objectContext.DataStoreCommands);
        }

        public void SetDataStoreCommands(ObjectContext objectContext)
        {
            if (dataStoreCommands != null)
            {
                // Appends without checking, so calling this twice adds the commands twice.
                objectContext.DataStoreCommands.AddRange(dataStoreCommands);
            }
        }

        public bool ContainsEntityObject(IEntityObject entityObject)
        {
            // Live rows match by reference, before their values have been copied.
            if (liveRows != null && liveRows.Contains(entityObject.Row))
            {
                return true;
            }
            // Otherwise the row is looked up by the value of the first primary key column only; a
            // table without a primary key never matches.
            DataTable table = data.Tables[entityObject.Row.Table.TableName];
            return table != null && table.PrimaryKey.Length > 0 && table.Rows.Find(entityObject.Row[table.PrimaryKey[0].ColumnName]) != null;
        }

        /// <summary>
        /// Only the reference is kept; the values are read later by CopyLiveRows, so edits made
        /// until then are carried.
        /// </summary>
        public void AddEntityObject(IEntityObject entityObject)
        {
            (liveRows ?? (liveRows = new List<DataRow>())).Add(entityObject.Row);
        }

        /// <summary>
        /// Brings the rows into the context: new rows keep their state; a row the context has changed itself takes
        /// the carried values; a deleted row deletes the object.
        /// </summary>
        public void GetEntityObjects(ObjectContext objectContext)
        {
            // Without this step, objects added after construction would be missing from data.
            CopyLiveRows();
            foreach (DataTable table in data.Tables)
            {
                foreach (DataRow row in table.Rows)
                {
                    DataRowState state = row.RowState;
                    IEntityObject entityObject = objectContext.ImportRow(row);
                    if (entityObject == null)
                    {
                        continue;
                    }
                    DataRow target = entityObject.Row;
                    // The target already has local changes: the carried values win column by
                    // column, unless the carried row is deleted.
                    if (target.RowState == DataRowState.Added || target.RowState == DataRowState.Modified)
                    {
                        if (state == DataRowState.Deleted)
                        {
                            entityObject.Delete();
                            continue;
                        }
                        foreach (DataColumn column in target.Table.Columns)
                        {
                            // Only columns present in both tables are set, and only where the
                            // values differ.
                            if (table.Columns.Contains(column.ColumnName) && !Equals(target[column], row[column.ColumnName]))
                            {
                                target[column] = row[column.ColumnName];
                            }
                        }
                    }
                    else if (state == DataRowState.Added)
                    {
                        target.SetAdded();
                    }
                    else if (state == DataRowState.Modified)
                    {
                        target.SetModified();
                    }
                    else if (state == DataRowState.Deleted)
                    {
                        entityObject.Delete();
                    }
                }
            }
        }

        private void CopyLiveRows()
        {
            if (liveRows == null)
            {
                return;
            }
            foreach (DataRow row in liveRows)
            {
                DataTable table = data.Tables[row.Table.TableName];
                // For example, a live row with key 7 replaces a row with key 7 that the
                // constructor copied earlier.
                DataRow copy = table != null && table.PrimaryKey.Length > 0 ? table.Rows.Find(row[table.PrimaryKey[0].ColumnName]) : null;
                if (copy != null)
                {
                    table.Rows.Remove(copy);
                }
                AddRow(row);
            }
            // Cleared so a later call does not copy the same rows again.
            liveRows = null;
        }

        /// <summary>
        /// Runs before the fields are written, which is what gets the live rows into data.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext streamingContext)
        {
            CopyLiveRows();
        }
    }
}
