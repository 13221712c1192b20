/*
 * Static helpers over an in-memory set of replicated tables: a list of per-table containers, each
 * holding change entries whose positional values follow the replication config's column order.
 * Lookups find a container by table name through GetICacheTableValues, filter its entries by
 * operation using the shared operation lists, and read a column by asking ReplicationConfigUtil
 * for its ordinal, giving DBNull.Value when that fails. Merging, removal and cloning match entries
 * on the value of the table's first primary-key column, and removals rebuild the caller's lists in
 * place so that references held elsewhere see the change. GetOrderedICacheTableValuesList sorts
 * tables so parents come before children, using the configured relations. ToDataSet turns
 * insert/update entries into a DataSet keyed on the first primary key, and the private
 * StoreResults overload follows self-references to pull in child rows until a pass adds nothing
 * new.
 */
using System;
using System.Collections;
using System.Data;
using System.Collections.Generic;
using System.Text;
using cyviRix.Framework.Xml;
using System.Linq;
using ApplicationServer.Interfaces;
using Neo.Core;
using cyviRix.Framework.Types;
using cyviRix.FrameworkBO.Replication;
using static cyviRix.FrameworkBO.Replication.ClientCacheManager;

namespace cyviRix.Framework.Replication
{
    /// <summary>
    /// Helper methods for working with cached replication table values.
    /// </summary>
    public static class ClientCacheManagerUtil
    {
        /// <summary>
        /// The operations the methods below join the change values on.
        /// </summary>
        public static List<ChangeValueOperations> _InsertUpdateChangeValueOperations = new List<ChangeValueOperations> { ChangeValueOperations.Insert, ChangeValueOperations.Update };
        /// <summary>
        /// These lists are shared by every caller, so changing their contents changes every filter
        /// that uses them.
        /// </summary>
        public static List<ChangeValueOperations> _DeleteChangeValueOperations = new List<ChangeValueOperations> { ChangeValueOperations.Delete };
        /// <summary>
        /// ColumnValue over a table list uses this list, so delete entries also contribute values
        /// there.
        /// </summary>
        public static List<ChangeValueOperations> _AllChangeValueOperations = new List<ChangeValueOperations> { ChangeValueOperations.Insert, ChangeValueOperations.Update, ChangeValueOperations.Delete };

        // definition	: ICacheTableValues
        public static ICacheTableValues GetICacheTableValues(string tableName, List<ICacheTableValues> ctvsResults)
        {
            // initialize
            ICacheTableValues returnValue = null;

            // Returns null for an empty name or an empty list, and ctvsResults itself must not be
            // null. Names are matched with case-sensitive string Equals, and List.Find returns the
            // first container with that name if there are several.
            if (!String.IsNullOrEmpty(tableName) && ctvsResults.Count > 0)
            {
                returnValue = ctvsResults.Find(delegate(ICacheTableValues item)
                {
                    return item.TableName.Equals(tableName);
                });
            }

            // return value
            return returnValue;
        }

        // definition	: bool
        // use          : bool ClientCacheManagerUtil.ContainsData(string tableName, ctvsResults)
        public static bool ContainsData(string tableName, List<ICacheTableValues> ctvsResults)
        {
            // A table counts as having data only when it is present and holds at least one entry
            // of any operation, deletes included.
            var tableValues = GetICacheTableValues(tableName, ctvsResults);
            if (tableValues != null && tableValues.Values.Count > 0)
            {
                return true;
            }

            return false;
        }

        // definition	: int
        // use          : int ClientCacheManagerUtil.RowCount(string tableName, ctvsResults)
        public static int RowCount(string tableName, List<ICacheTableValues> ctvsResults)
        {
            int rowCount = 0;
            // Gives 0 both for a missing table and for an empty one, and the count includes
            // entries of every operation.
            var tableValues = GetICacheTableValues(tableName, ctvsResults);
            if (tableValues != null)
            {
                rowCount = tableValues.Values.Count;
            }

            return rowCount;
        }

        // definition	: List<IChangeValues>
        public static List<IChangeValues> GetIChangeValues(List<ChangeValueOperations> operations, ICacheTableValues ctvs)
        {
            // initialize
            List<IChangeValues> returnValue = null;

            // The join works as a filter that keeps the container's order: each entry whose
            // Operation equals an item of operations is emitted once per matching item, so a
            // duplicate in operations would emit the entry twice.
            if (ctvs != null)
            {
                // convert results to insert/update change values
                returnValue = ctvs.Values.Join(operations, s => s.Operation, t => t, (s, t) => s).ToList();
            }

            // The result is null only when ctvs was null; an empty list is returned instead, so
            // callers can enumerate it without checks.
            if (returnValue == null)
            {
                returnValue = new List<IChangeValues>();
            }

            // return value
            return returnValue;
        }

        // definition	: List<IChangeValues>
        // use          : List<IChangeValues> ClientCacheManagerUtil.GetIChangeValues(tableName, operations, ctvsResults)
        public static List<IChangeValues> GetIChangeValues(string tableName, List<ChangeValueOperations> operations, List<ICacheTableValues> ctvsResults)
        {
            // A missing table gives a null container, which the overload below turns into an empty
            // list.
            var tableValues = GetICacheTableValues(tableName, ctvsResults);
            return GetIChangeValues(operations, tableValues);
        }

        // definition	: List<object>
        // use          : List<object> ClientCacheManagerUtil.ColumnValue(tableName, columnName, ctvsResults)
        public static List<object> ColumnValue(string tableName, string columnName, List<ICacheTableValues> ctvsResults)
        {
            // All operations are included, so the result has one value per entry in container
            // order, delete entries included.
            var cvs = GetIChangeValues(tableName, _AllChangeValueOperations, ctvsResults);
            return ColumnValue(tableName, columnName, cvs);
        }

        // definition	: List<object>
        // use          : List<object> ClientCacheManagerUtil.ColumnValue(tableName, columnName, cvs)
        public static List<object> ColumnValue(string tableName, string columnName, List<IChangeValues> cvs)
        {
            List<object> columnValues = new List<object>();
            // Each change entry gets exactly one item, in the same order, with DBNull.Value where
            // the column can't be read, so positions line up with cvs.
            if (cvs != null && cvs.Count() > 0)
            {
                foreach (var cv in cvs)
                {
                    var columnValue = ColumnValue(tableName, columnName, cv);
                    columnValues.Add(columnValue);
                }
            }

            return columnValues;
        }

        // definition	: object
        // use          : object ClientCacheManagerUtil.ColumnValue(tableName, columnName, cvs)
        public static object ColumnValue(string tableName, string columnName, IChangeValues cvs)
        {
            // cvs must not be null, because its Values are read before the try. The ordinal from
            // the replication config indexes the entry's positional values.
            if (!String.IsNullOrEmpty(tableName) && !String.IsNullOrEmpty(columnName) && cvs.Values.Count() > 0)
            {
                try
                {
                    var columnIdx = ReplicationConfigUtil.GetPropertyOrdinal(tableName, columnName);
                    // This test rejects ordinals past the configured column count. A failed
                    // lookup, or an ordinal past the entry's own array, throws inside the try and
                    // is swallowed.
                    if (columnIdx < ReplicationConfigUtil.ColumnsLength(tableName))
                    {
                        return cvs.Values.ElementAt(columnIdx);
                    }
                }
                catch { } // invalid column index / column index out of range
            }

            // DBNull.Value, not null, marks an empty name, an entry with no values or a column
            // that can't be read.
            return DBNull.Value;
        }

        // definition	: void
        // use          : void ClientCacheManagerUtil.LastCopiedObject(tableName, moreData, ctvsResults, out lastCopiedObject, out lastCopiedObjectSyncReceivedAnchor, out lastCopiedObjectModifiedDate)
        public static void LastCopiedObject(string tableName, bool moreData, List<ICacheTableValues> ctvsResults, out object lastCopiedObject, out long? lastCopiedObjectSyncReceivedAnchor, out DateTime? lastCopiedObjectModifiedDate)
        {
            // default return values
            lastCopiedObject = ReplicationConstants.GuidDone;
            // Both stay null whenever GuidDone is returned, so a finished table never carries an
            // anchor or a date.
            lastCopiedObjectSyncReceivedAnchor = null;
            lastCopiedObjectModifiedDate = null;

            // get last copied object primary key value
            var tableValues = ctvsResults.FirstOrDefault(s => s.TableName.Equals(tableName) && s.Values != null && s.Values.Count() > 0);
            // Only the first container with this name that has entries is used, and its last entry
            // counts as the last copied row.
            if (tableValues != null)
            {
                var cv = tableValues.Values.LastOrDefault();

                // get last copied object
                lastCopiedObject = ClientCacheManagerUtil.ColumnValue(tableName, ReplicationConfigUtil.GetPrimaryKeyColumns(tableName)[0], cv);
                // GuidDone is also returned when moreData is false, even if a key value was read,
                // and the anchor and date then stay null.
                if (lastCopiedObject == null || Convert.IsDBNull(lastCopiedObject) || !moreData) // no more items for this table type
                {
                    lastCopiedObject = ReplicationConstants.GuidDone;
                    return;
                }

                // get anchor of last copied object
                lastCopiedObjectSyncReceivedAnchor = cv.ChangeVersion;

                // only tables with a modified date column will have non-null modified date column values
                if (ReplicationConfigUtil.HasLastModifiedDateColumn(tableName))
                {
                    // ToDate turns DBNull.Value or an unparsable value into null, so the date can
                    // stay null even for tables that have the column.
                    lastCopiedObjectModifiedDate = ToDate(ColumnValue(tableName, "LastModifiedDate", cv));
                }
            }
        }  // public static void LastCopiedObject(tableName, moreData, ctvsResults, out lastCopiedObject, out lastCopiedObjectSyncReceivedAnchor, out lastCopiedObjectModifiedDate)

        // definition	: void
        public static void ClearResults(List<ICacheTableValues> ctvsResults)
        {
            // A null list is accepted and left alone. Otherwise the list is emptied in place, so
            // every reference to it sees it empty.
            if (ctvsResults != null && ctvsResults.Count > 0)
            {
                ctvsResults.Clear();
            }
        }

        // definition	: void
        public static void StoreResults(ICacheTableValues ctv, List<ICacheTableValues> ctvsResults)
        {
            // Null or empty input adds nothing, so this path never adds a table to the results
            // without entries.
            if (ctv != null && ctv.Values.Count > 0)
            {
                var tableValues = GetICacheTableValues(ctv.TableName, ctvsResults);
                // A table not yet in the results is added as a copy whose entries have their own
                // value arrays, so later changes to ctv's arrays don't reach the stored results.
                if (tableValues != null)
                {
                    // merge/update new data into TableResults containter
                    int primaryKeyOrd = ReplicationConfigUtil.GetPropertyOrdinal(ctv.TableName, ReplicationConfigUtil.GetPrimaryKeyColumns(ctv.TableName)[0]);
                    // The join yields the incoming entries whose first-primary-key value is
                    // already stored, and the Except with a key-only comparer drops them. newData
                    // therefore holds the incoming entries with new keys: with stored keys {1,2}
                    // and incoming {2,3}, newData is {3}.
                    var newData = ctv.Values.Except(tableValues.Values.Join(ctv.Values, s => s.Values[primaryKeyOrd], t => t.Values[primaryKeyOrd], (s, t) => t), (s, t) => s.Values[primaryKeyOrd].Equals(t.Values[primaryKeyOrd])).ToList();
                    // When every incoming key is already stored, copies of all incoming entries
                    // are appended, so stored {1,2} plus incoming {1,2} leaves two entries per
                    // key. Otherwise only the entries with new keys are appended.
                    if (newData == null || newData.Count() <= 0) // update
                    {
                        tableValues.Values.AddRange(Clone(ctv.Values));
                    }
                    else // add
                    {
                        tableValues.Values.AddRange(Clone(newData));
                    }
                }
                else
                {
                    // add new data to TableResults containter
                    ctvsResults.Add(Clone(ctv));
                }
            }
        }

        // definition	: void
        public static void StoreResults(List<ICacheTableValues> ctvsResults_Source, List<ICacheTableValues> ctvsResults)
        {
            // Tables are merged one at a time in source order, and ctvsResults_Source must not be
            // null.
            foreach (var ctv in ctvsResults_Source)
            {
                StoreResults(ctv, ctvsResults);
            }
        }

        // definition	: List<ICacheTableValues>
        public static List<ICacheTableValues> GetOrderedICacheTableValuesList(List<ICacheTableValues> ctvsResults)
        {
            // The result is a new list and the input is not reordered. Tables with no entries are
            // left out, because the recursive step skips them.
            List<ICacheTableValues> orderedICacheTableValuesList = new List<ICacheTableValues>(ctvsResults.Count);

            foreach (ICacheTableValues ctv in ctvsResults)
            {
                // Each start gets a fresh seen-set, so a table already placed by an earlier start
                // is caught by the ContainsData check on the output list.
                AddToOrderedICacheTableValuesList(ctv, ctvsResults, orderedICacheTableValuesList);
            }

            return orderedICacheTableValuesList;
        }

        /// <summary>
        /// Returns the distinct values of one column over a table's insert/update entries, in order
        /// of first appearance. Equality is object Equals, so a boxed int 5 and a boxed long 5 stay
        /// separate.
        /// </summary>
        public static List<object> KeyValue(string tableName, string columnName, bool skipNull, List<ICacheTableValues> ctvsResults)
        {
            // initialize
            List<object> returnValue = new List<object>();

            var tableValues = GetICacheTableValues(tableName, ctvsResults);
            if (tableValues != null && tableValues.Values.Count > 0)
            {
                // convert results to insert/update change values
                var cvs = GetIChangeValues(_InsertUpdateChangeValueOperations, tableValues);

                foreach (var cv in cvs)
                {
                    var value = ClientCacheManagerUtil.ColumnValue(tableName, columnName, cv);
                    // DBNull.Value is a singleton, so the reference comparison detects the marker
                    // that ColumnValue returns for unreadable columns.
                    if (skipNull && (value == null || value == DBNull.Value))
                    {
                        continue;
                    }

                    // A linear scan for each value keeps first-seen order, at quadratic cost on
                    // large tables.
                    if (!returnValue.Exists(item => item.Equals(value)))
                    {
                        returnValue.Add(value);
                    }
                }
            }

            // return value
            return returnValue;
        }

        // definition	: DataSet
        public static DataSet ToDataSet(List<ICacheTableValues> ctvsResults)
        {
            // One DataTable is created for each container that has an insert or update. A table
            // name that appears twice in ctvsResults makes Tables.Add throw a
            // DuplicateNameException.
            DataSet returnValue = new DataSet();
          
            foreach (ICacheTableValues ctv in ctvsResults)
            {
                // get insert/update changes (and remove duplicates)
                var cvs = GetIChangeValues(_InsertUpdateChangeValueOperations, ctv);

                // Tables that hold only deletes get no DataTable at all.
                if (cvs.Count > 0 && ctv.Values.Count > 0)
                {
                    // Only the first primary-key column becomes the DataTable key, so a composite
                    // key is reduced to its first part.
                    var primaryKeys = ReplicationConfigUtil.GetPrimaryKeyColumns(ctv.TableName);

                    // create a data table
                    DataTable dt = returnValue.Tables.Add(ctv.TableName);

                    // add columns
                    var columns = ReplicationConfigUtil.GetColumns(ctv.TableName);
                    // Columns are added in config order, which must match the positional order of
                    // each entry's values, because rows are filled by index below.
                    for (int i = 0; i < columns.Count(); i++)
                    {
                        var columnName = columns.ElementAt(i);

                        Type columnDataType;
                        try
                        {
                            columnDataType = ReplicationConfigUtil.GetPropertyType(ctv.TableName, columnName);
                            // Date wrapper types, the XML property type and XML-typed SQL columns
                            // are stored as text. A failed type lookup also falls back to string,
                            // so the column can still be added.
                            if (columnDataType.Equals(typeof(NeoDate)) ||
                                columnDataType.Equals(typeof(PrmDateTime)) ||
                                columnDataType.Equals(typeof(Neo.Framework.XmlProperty)) ||
                                ReplicationConfigUtil.GetPropertySqlType(ctv.TableName, columnName) == SqlDbType.Xml)
                            {
                                columnDataType = typeof(string);
                            }
                        }
                        catch
                        {
                            columnDataType = typeof(string);
                        }

                        // add the column
                        dt.Columns.Add(columnName, columnDataType);

                        // add primary key column
                        if (columnName == primaryKeys[0])
                        {
                            // Setting PrimaryKey adds a unique constraint on that column, and a
                            // violation of it is what the ConstraintException handler below
                            // catches.
                            dt.PrimaryKey = new DataColumn[] { dt.Columns[columnName] };
                        }
                    }

                    // Entries are reduced to one per key value before rows are built, and the
                    // comparer looks only at that column.
                    int columnIdx = ReplicationConfigUtil.GetPropertyOrdinal(ctv.TableName, primaryKeys[0]);
                    var distinctCvs = cvs.Distinct((x, y) => x.Values.ElementAt(columnIdx).Equals(y.Values.ElementAt(columnIdx))).ToList();
                    foreach (var cv in distinctCvs)
                    {
                        try
                        {
                            if (cv != null)
                            {
                                // update or add
                                var selectClause = String.Format("{0}='{1}'", primaryKeys[0], Convert.ToString(cv.Values[columnIdx]).Replace("'", "''")); // wrap key values in single quotes because the DataTable.Select method does not support value in a number format (ex. escapeIndex = 5)
                                // The key is always quoted, with single quotes doubled, so a key
                                // O'Neil in a key column named Id gives Id='O''Neil'. A row found
                                // this way is overwritten instead of added.
                                var dataRows = dt.Select(selectClause);
                                DataRow newRow = null;
                                bool isAdd = true;
                                if (dataRows != null && dataRows.Length > 0)
                                {
                                    newRow = dataRows.ElementAt(0);
                                    isAdd = false;
                                }

                                if (isAdd || newRow == null)
                                {
                                    newRow = dt.NewRow();
                                    isAdd = true;
                                }

                                // copy the data to the data row
                                for (int i = 0; i < columns.Count(); i++)
                                {
                                    // Values are copied by position i into the column at the same
                                    // position, and null becomes DBNull.Value. A value the column
                                    // type can't hold raises an exception that is not caught here
                                    // and leaves ToDataSet.
                                    var value = cv.Values.ElementAt(i);
                                    var columnName = columns.ElementAt(i);
                                    newRow[columnName] = (value != null) ? value : DBNull.Value;
                                }

                                if (isAdd)
                                {
                                    // The row is added only after all its columns are set, so the
                                    // unique-key check runs on the complete row.
                                    dt.Rows.Add(newRow);
                                }
                            }
                        }
                        catch (ConstraintException)
                        {
                            // Columns 'EscapeID' are constrained to be unique. Value '5' is already present.
                            continue;
                        }
                    }
                }
            }

            return returnValue;
        }

        // definition	: List<object>
        public static List<object> UniqueKeyValues(List<object> keyValues)
        {
            // Uses default equality and keeps the first occurrence of each value in input order.
            return keyValues.Distinct().ToList<object>();
        }

        // definition	: string
        public static string ToString(List<object> keyValues)
        {
            // Joins the values with commas and adds no spaces or quoting: 1, a, 3 gives 1,a,3, and
            // an empty list gives an empty string. No entry may be null, because ToString is
            // called on each.
            StringBuilder returnValue = new StringBuilder();
            foreach (var keyValue in keyValues)
            {
                if (returnValue.Length > 0)
                {
                    returnValue.Append(",");
                }
                returnValue.Append(keyValue.ToString());
            }

            return returnValue.ToString();
        }

        // definition	: List<IChangeValues>
        public static List<IChangeValues> GetIChangeValues(string tableName, string columnName, List<object> keyValues, List<ICacheTableValues> ctvsResults)
        {
            // initialize
            List<IChangeValues> returnValue = null;

            // Returns null, not an empty list, when the table is missing or has no entries, and
            // callers check for that.
            var tableValues = GetICacheTableValues(tableName, ctvsResults);
            if (tableValues != null && tableValues.Values.Count > 0)
            {
                // convert results to insert/update change values
                var columnIdx = ReplicationConfigUtil.GetPropertyOrdinal(tableValues.TableName, columnName);
                // Keeps insert/update entries whose column is not DBNull and whose value is in
                // keyValues. List.Contains uses Equals, so key types must match exactly.
                returnValue = tableValues.Values.Join(_InsertUpdateChangeValueOperations, s => s.Operation, t => t, (s, t) => s).Where(s => !Convert.IsDBNull(s.Values[columnIdx]) && keyValues.Contains(s.Values[columnIdx])).ToList();
            }

            // return value
            return returnValue;
        }

        // definition	: IChangeValues
        public static IChangeValues GetIChangeValues(string tableName, string columnName, object keyValue, List<ICacheTableValues> ctvsResults)
        {
            // initialize
            IChangeValues returnValue = null;

            var tableValues = GetICacheTableValues(tableName, ctvsResults);
            if (tableValues != null && tableValues.Values.Count > 0)
            {
                // convert results to insert/update change values
                var columnIdx = ReplicationConfigUtil.GetPropertyOrdinal(tableValues.TableName, columnName);
                // keyValue must not be null, because Equals is called on it. The first matching
                // insert/update entry in container order is returned, or null if none matches.
                returnValue = tableValues.Values.Join(_InsertUpdateChangeValueOperations, s => s.Operation, t => t, (s, t) => s).FirstOrDefault(s => keyValue.Equals(s.Values[columnIdx]));
            }

            // return value
            return returnValue;
        }

        /// <summary>
        /// Uses the same distinct-value rule as the table-based overload, but over the given
        /// entries of any operation, because no operation filter is applied.
        /// </summary>
        public static List<object> KeyValue(string tableName, string columnName, bool skipNull, List<IChangeValues> ctvsResults)
        {
            // initialize
            List<object> returnValue = new List<object>();

            if (ctvsResults != null && ctvsResults.Count > 0)
            {
                foreach (var cv in ctvsResults)
                {
                    var value = ClientCacheManagerUtil.ColumnValue(tableName, columnName, cv);
                    if (skipNull && (value == null || value == DBNull.Value))
                    {
                        continue;
                    }

                    if (!returnValue.Exists(item => item.Equals(value)))
                    {
                        returnValue.Add(value);
                    }
                }
            }

            // return value
            return returnValue;
        }

        /// <summary>
        /// Finds the insert/update entry whose columnName equals keyValue, then reads
        /// referencedColumnName from it. Null means either that no such entry exists or that its
        /// referenced value is empty, and the two cases are not told apart.
        /// </summary>
        public static object KeyValue(string tableName, string columnName, object keyValue, string referencedColumnName, bool skipNull, List<ICacheTableValues> ctvsResults)
        {
            // initialize
            object returnValue = null;

            var cv = GetIChangeValues(tableName, columnName, keyValue, ctvsResults);
            if (cv != null && cv.Values.Length > 0)
            {
                // get key value
                var value = ClientCacheManagerUtil.ColumnValue(tableName, referencedColumnName, cv);
                if (value != null && !Convert.IsDBNull(value))
                {
                    returnValue = value;
                }
                else // edge case: the key field of the parent object is not synced across databases so the parent object will never have a child key
                {
                    returnValue = null;
                }
            }

            // return value
            return returnValue;
        }

        // definition	: datetime (utc)
        public static System.DateTime ConvertToUtc(System.DateTime dtDateTime)
        {
            // Only Local values are converted. Utc and Unspecified values are returned unchanged.
            DateTimeKind dtType = dtDateTime.Kind;
            if (dtType == DateTimeKind.Local)
            {
                dtDateTime = System.DateTime.SpecifyKind(dtDateTime.ToUniversalTime(), System.DateTimeKind.Utc);
            }

            return dtDateTime;
        }

        // definition	: void
        public static void FinalizeAttachmentForUpload(List<ICacheTableValues> ctvs)
        {
            // Works only on the container named Attachment, so other tables are untouched, and a
            // missing Attachment container makes this a no-op.
            var attachmentChanges = ctvs.FirstOrDefault(s => s.TableName.Equals("Attachment"));
            if (attachmentChanges != null)
            {
                var columnIdx = ReplicationConfigUtil.GetPropertyOrdinal("Attachment", "AttachmentContentSize");
                // When the size value is present it must be a boxed int, because of the cast.
                // Insert/update entries with a negative size are collected for removal.
                var changeValues = attachmentChanges.Values.Where(s =>
                                                            (s.Operation.Equals(ChangeValueOperations.Insert) || s.Operation.Equals(ChangeValueOperations.Update)) && // in-stream
                                                            (s.Values[columnIdx] != null && s.Values[columnIdx] != DBNull.Value) &&
                                                            ((int)s.Values[columnIdx] < 0)).ToList(); // out-of-band

                // Removal matches on primary-key value only, so every entry that shares a key with
                // a collected entry is dropped, whatever its operation.
                RemoveIChangeValues("Attachment", changeValues, attachmentChanges);
            }
        }

        // definition	: void
        public static void RemoveICacheTableValues(List<string> tableNames, List<ICacheTableValues> ctvsResults)
        {
            // ctvsResults must not be null when names are given, and names with no matching
            // container are ignored.
            if (tableNames != null && tableNames.Count() > 0)
            {
                // get tables to skip
                var matchedTables = tableNames.Join(ctvsResults, s => s, t => t.TableName, (s, t) => t).ToList();
                if (matchedTables.Count() > 0)
                {
                    // remove tables to skip
                    var tableValues = ctvsResults.Except(matchedTables, (s, t) => s.TableName.Equals(t.TableName)).ToList();

                    // The list is rebuilt in place rather than replaced, so references held
                    // elsewhere see the removal. The comparer drops every container whose name
                    // equals a matched one.
                    ctvsResults.Clear();
                    ctvsResults.AddRange(tableValues);
                }
            }
        }

        // definition	: void
        public static void RemoveIChangeValues(string tableName, string columnName, List<object> keyValues, List<ICacheTableValues> ctvsResults)
        {
            // Finds insert/update entries whose columnName value is in keyValues, then removes
            // from the table every entry that has one of their primary-key values.
            if (keyValues != null && keyValues.Count > 0)
            {
                var tableValues = ctvsResults.FirstOrDefault(s => s.TableName.Equals(tableName));
                if (tableValues != null)
                {
                    // remove change values
                    var changeValues = GetIChangeValues(tableName, columnName, keyValues, ctvsResults);
                    if (changeValues != null && changeValues.Count() > 0)
                    {
                        var primaryKeyOrd = ReplicationConfigUtil.GetPropertyOrdinal(tableName, ReplicationConfigUtil.GetPrimaryKeyColumns(tableName)[0]);
                        // Only the key column is compared, so a delete entry that shares a key
                        // with a matched entry is removed as well. The list is then rebuilt in
                        // place.
                        var updateChanges = tableValues.Values.Except(changeValues, (s, t) => s.Values[primaryKeyOrd].Equals(t.Values[primaryKeyOrd])).Distinct().ToList();
                        tableValues.Values.Clear();
                        tableValues.Values.AddRange(updateChanges);
                    }
                }
            }
        }

        public static void StoreResults(FailedToCommitTableInfo commitTableInfoInfo, IReplicationDBInfo dbInfo, List<ICacheTableValues> ctvs, List<ICacheTableValues> ctvsResults)
        {
            // Missing info or an empty key list leaves the results unchanged.
            if (commitTableInfoInfo == null || commitTableInfoInfo.KeyValues.Count() <= 0)
            {
                return;
            }

            // If the parent table is absent from ctvs, tableValue stays null and the private
            // StoreResults returns at once.
            var tableValue = ctvs.FirstOrDefault(s => s.TableName.Equals(commitTableInfoInfo.ParentTableName));
            List<IChangeValues> changeValues = null;
            if (tableValue != null)
            {
                // Note: this assumes the primary key is the column name.
                changeValues = GetIChangeValues(commitTableInfoInfo.ParentTableName, commitTableInfoInfo.ParentColumnName, commitTableInfoInfo.KeyValues, ctvs);
            }

            var changeValueCount = 0;
            // The self-reference walk starts with a count of 0, so the first merge into
            // ctvsResults always counts as growth.
            StoreResults(commitTableInfoInfo.ParentTableName, commitTableInfoInfo.ParentColumnName, dbInfo, tableValue, changeValues, ctvs, ctvsResults, changeValueCount);
        }

        // definition	: DateTime?
        public static DateTime? ToDate(object value)
        {
            DateTime? returnValue = null;
            try
            {
                // A DateTime passes through unchanged, and a string must match the exact pattern
                // including milliseconds. Anything else, including null or DBNull.Value, becomes
                // null through the catch.
                if (value is DateTime)
                {
                    returnValue = (DateTime)value;
                }
                else
                {
                    returnValue = DateTime.ParseExact(value as string, "yyyy-MM-ddTHH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal);
                }
            }
            catch
            {
                returnValue = null;
            }

            return returnValue;
        }

        // definition	: ICacheTableValues
        public static ICacheTableValues Clone(ICacheTableValues ctv)
        {
            ICacheTableValues returnValue = null;
            // A null container gives null rather than an empty copy.
            if (ctv == null)
            {
                return returnValue;
            }

            // Table metadata is copied and each entry gets its own value array, but the objects
            // inside the arrays are shared, not copied.
            returnValue = new CacheTableValues(ctv.TableName, ctv.FullSync, ctv.Required, ctv.HasCachedObjects);
            returnValue.Values.AddRange(Clone(ctv.Values));

            return returnValue;
        }

        // definition	: ICacheTableValues
        public static ICacheTableValues Clone(ICacheTableValues ctv, List<IChangeValues> changeValues)
        {
            ICacheTableValues returnValue = null;
            // Returns null for a null container or no change values. Otherwise the metadata comes
            // from ctv but the entries come only from changeValues, so ctv's other entries are not
            // carried over.
            if (ctv == null || changeValues == null || changeValues.Count() <= 0)
            {
                return returnValue;
            }

            returnValue = new CacheTableValues(ctv.TableName, ctv.FullSync, ctv.Required, ctv.HasCachedObjects);
            returnValue.Values.AddRange(Clone(changeValues));

            return returnValue;
        }

        // definition	: List<IChangeValues>
        public static List<IChangeValues> Clone(List<IChangeValues> changeValues)
        {
            List<IChangeValues> returnValue = new List<IChangeValues>();
            // Null or empty input gives a new empty list, never null.
            if (changeValues == null || changeValues.Count() <= 0)
            {
                return returnValue;
            }

            foreach (IChangeValues cv in changeValues)
            {
                // Array.Copy copies the element references, so the array is new but the values it
                // holds are the same objects.
                object[] values = new object[cv.Values.Length];
                Array.Copy(cv.Values, values, values.Length);

                // Operation, change context and change version are carried over unchanged.
                IChangeValues cvNew = new ChangeValues(cv.Operation, values, cv.ChangeContext, cv.ChangeVersion);
                returnValue.Add(cvNew);
            }

            return returnValue;
        }

        // definition	: void
        public static void RemoveIChangeValues(string tableName, List<IChangeValues> invalidContents, ICacheTableValues tableValues)
        {
            // tableValues must not be null when there is something to remove, and entries are
            // matched on the first primary-key column only.
            if (invalidContents != null && invalidContents.Count() > 0)
            {
                // remove change values
                var primaryKeyOrd = ReplicationConfigUtil.GetPropertyOrdinal(tableName, ReplicationConfigUtil.GetPrimaryKeyColumns(tableName)[0]);
                // Rebuilding in place keeps the caller's container object, so references to it see
                // the removal.
                var updateChanges = tableValues.Values.Except(invalidContents, (s, t) => s.Values[primaryKeyOrd].Equals(t.Values[primaryKeyOrd])).ToList();
                tableValues.Values.Clear();
                tableValues.Values.AddRange(updateChanges);
            }
        }

        // definition	: void
        public static void CloneIChangeValues(ICacheTableValues ctv, List<IChangeValues> changeValues)
        {
            // Merges changeValues into ctv and skips any entry whose primary-key value is already
            // stored there. With stored keys {1,2} and incoming {2,3}, only a copy of 3 is
            // appended.
            if (ctv == null || changeValues == null || changeValues.Count() <= 0)
            {
                return;
            }

            if (ctv.Values.Count() > 0)
            {
                // remove duplicate change values
                var primaryKeyOrd = ReplicationConfigUtil.GetPropertyOrdinal(ctv.TableName, ReplicationConfigUtil.GetPrimaryKeyColumns(ctv.TableName)[0]);
                changeValues = changeValues.Except(ctv.Values, (s, t) => s.Values[primaryKeyOrd].Equals(t.Values[primaryKeyOrd])).ToList();
                // Nothing is appended when every incoming key is already stored.
                if (changeValues == null || changeValues.Count() <= 0)
                {
                    return;
                }
            }

            // store
            ctv.Values.AddRange(Clone(changeValues));
        }

        #region private methods
        // definition	: bool
        public static bool IsColumnSelfReference(string tableName, string columnName, IReplicationDBInfo dbInfo)
        {
            // True only when dbInfo lists columnName, compared case-sensitively, among the table's
            // self-referencing columns. A null list counts as no self-reference.
            var columnSelfReferences = dbInfo.GetSelfReferences(tableName);
            return columnSelfReferences != null && columnSelfReferences.Count() > 0 && columnSelfReferences.Exists(s => s.Equals(columnName));
        }

        // definition	: object
        // use          : object ClientCacheManagerUtil.ColumnValue(tableName, primaryKey, columnName, ctvsResults)
        public static object ColumnValue(string tableName, object primaryKey, string columnName, List<ICacheTableValues> ctvsResults)
        {
            // Null means no insert/update entry has this primary key, whereas DBNull.Value means
            // the entry exists but the column can't be read.
            object returnValue = null;

            IChangeValues cvs = null;

            try
            {
                // get changes
                cvs = GetIChangeValues(tableName, ReplicationConfigUtil.GetPrimaryKeyColumns(tableName)[0], primaryKey, ctvsResults);
                if (cvs != null)
                {
                    returnValue = ClientCacheManagerUtil.ColumnValue(tableName, columnName, cvs);
                }
            }
            finally
            {
                cvs = null;
            }

            return returnValue;
        }

        // definition	: void
        private static void AddToOrderedICacheTableValuesList(ICacheTableValues ctv, List<ICacheTableValues> ctvsResults, List<ICacheTableValues> orderedICacheTableValuesList)
        {
            // Each top-level call starts a fresh seen-set, sized to the number of tables.
            AddToOrderedICacheTableValuesList(ctv, ctvsResults, orderedICacheTableValuesList, new Hashtable(ctvsResults.Count), 0);
        }

        private static void AddToOrderedICacheTableValuesList(ICacheTableValues ctv, List<ICacheTableValues> ctvsResults, List<ICacheTableValues> orderedICacheTableValuesList, Hashtable seenTableList, int i)
        {
            var tableName = ctv.TableName;
            // Marking the table before recursing stops cycles of relations: the seen check before
            // each recursive call keeps a table from being entered twice in one walk, which also
            // keeps Hashtable.Add from throwing on a repeat.
            seenTableList.Add(tableName, null);

            // data is not available so return
            if (!ClientCacheManagerUtil.ContainsData(tableName, ctvsResults) || ClientCacheManagerUtil.ContainsData(tableName, orderedICacheTableValuesList))
            {
                // Tables without entries are never placed, and a table already in the output is
                // not added twice.
                return;
            }

            // process parent tables	
            List<string> relations = ReplicationConfigUtil.GetRelations(tableName);
            // Each configured relation names a parent table, and parents present in the results
            // are placed first. For [Order, Customer] with Order related to Customer, the walk
            // from Order places Customer and then Order, and the later start from Customer finds
            // Customer already placed.
            foreach (string relation in relations)
            {
                var parentCtv = ClientCacheManagerUtil.GetICacheTableValues(ReplicationConfigUtil.GetRelationParentEntityTableName(tableName, relation), ctvsResults);

                // check done condition
                if (parentCtv != null && parentCtv.TableName != tableName && !seenTableList.ContainsKey(ReplicationConfigUtil.GetRelationParentEntityTableName(tableName, relation)))
                {
                    AddToOrderedICacheTableValuesList(parentCtv, ctvsResults, orderedICacheTableValuesList, seenTableList, i++);
                }
            }

            // The table is added only after all its parents, which gives the list its
            // parent-before-child order.
            orderedICacheTableValuesList.Add(ctv);
        }

        // definition	: void
        private static void StoreResults(string tableName, string columnName, IReplicationDBInfo dbInfo, ICacheTableValues tableValue, List<IChangeValues> changeValues, List<ICacheTableValues> ctvs, List<ICacheTableValues> ctvsResults, int changeValueCount)
        {
            // The walk ends here when no entries were found, including when the previous pass
            // found only rows that were already stored.
            if (tableValue == null || changeValues == null || changeValues.Count() <= 0)
            {
                return;
            }

            // Only the given change values are stored, not the whole source container.
            var currentTableValues = ctvsResults.FirstOrDefault(s => s.TableName.Equals(tableValue.TableName));
            if (currentTableValues == null)
            {
                // add
                currentTableValues = Clone(tableValue, changeValues); // note: only add changes
                ctvsResults.Add(currentTableValues);
            }
            else
            {
                // merge
                CloneIChangeValues(currentTableValues, changeValues);
            }

            // add children that have a self reference to a parent
            if (IsColumnSelfReference(tableName, columnName, dbInfo) && currentTableValues.Values.Count() > changeValueCount) // handles the situation when there is/are no new children records because it we do not want to create an infinite loop
            {
                // The keys are the distinct non-null values of the self-referencing column and of
                // the first primary key among the entries just stored. Entries in ctvs whose
                // self-referencing column holds one of these keys are the next generation to pull
                // in.
                var keys = ClientCacheManagerUtil.KeyValue(tableName, columnName, true, changeValues).Union(ClientCacheManagerUtil.KeyValue(tableName, ReplicationConfigUtil.GetPrimaryKeyColumns(tableName)[0], true, changeValues)).ToList().Distinct().ToList();
                var selfReferencingChangeValues = ClientCacheManagerUtil.GetIChangeValues(tableName, columnName, keys, ctvs);

                var primaryKeyOrd = ReplicationConfigUtil.GetPropertyOrdinal(tableName, ReplicationConfigUtil.GetPrimaryKeyColumns(tableName)[0]);
                // Recording the count before recursing lets the next call stop if its merge adds
                // nothing.
                changeValueCount = currentTableValues.Values.Count();
                // Entries already in the results are dropped by primary key, so each row is stored
                // at most once. With P1 stored and C1 referring to P1, the next pass stores C1 and
                // the pass after stores G1, which refers to C1. Once a pass finds only stored
                // rows, the list is empty and the walk returns.
                selfReferencingChangeValues = selfReferencingChangeValues.Except(currentTableValues.Values, (s, t) => s.Values[primaryKeyOrd].Equals(t.Values[primaryKeyOrd])).ToList();
                StoreResults(tableName, columnName, dbInfo, tableValue, selfReferencingChangeValues, ctvs, ctvsResults, changeValueCount);
            }
        }
        #endregion
    } // public static class ClientCacheManagerUtil

} // namespace
