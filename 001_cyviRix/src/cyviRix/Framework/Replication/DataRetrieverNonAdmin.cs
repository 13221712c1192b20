/*
 * Collects, for one starting row, the rows it references and the rows that reference it, level by
 * level, into a results DataSet for replication. GetChangesSpecific seeds the first query.
 * GetDataSpecific folds pending queries that share a table and key column into one, runs them all
 * as a single SQL batch, and handles each returned table: rows already seen or unchanged since the
 * last sync are removed, queries for related rows are queued, and the remaining rows are stored.
 * It then recurses on the queued queries until a round queues none. The _visited table is shared
 * by every step and keeps queries and rows from being handled twice.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Replication;
using cyviRix.Framework.NeoWrapper;

namespace cyviRix.Framework.Replication
{
	public class DataRetrieverNonAdmin
	{
		private string _rootTable;
		private System.Guid _rootOid;
		private bool _isCacheClient;
		private System.Guid _cacheClientUid;
		private DateTime _lastSyncDate;
		private DateTime _syncDate;
		/// <summary>
		/// Holds two kinds of keys: the full SQL text of queries already queued, and table name +
		/// row oid + key column for rows already processed. It is never cleared, so it lasts across
		/// calls on the same instance.
		/// </summary>
		private Hashtable _visited;
		private bool _keysOnly;

		private PRMReplicationUtil _ru;

		public DataRetrieverNonAdmin(IDBContext db)
		{
			_ru = PRMReplicationUtil.Instance(db);

			_rootTable = string.Empty;
			_rootOid = System.Guid.Empty;
			_isCacheClient = false;
			_cacheClientUid = System.Guid.Empty;
			// Overwritten by GetChangesSpecific. Rows whose max modified date is at or before this
			// value are dropped from the results unless _keysOnly is set.
			_lastSyncDate = _ru.FirstInstallDate;
			_syncDate = DateTime.UtcNow;
			_visited = new Hashtable();
			_keysOnly = false;
		}

		public void GetChangesSpecific(SqlConnection conn, string table, string keyColumn, Guid oid, ref DataSet results, DateTime lastSyncDate, DateTime syncDate,
			Hashtable visited, string rootTable, Guid rootOid, bool goBackwards, bool isCacheClient, Guid cacheClientUid, bool keysOnly)
		{
			_isCacheClient = isCacheClient;
			_cacheClientUid = cacheClientUid;
			_rootTable = rootTable;
			_rootOid = rootOid;
			_lastSyncDate = lastSyncDate;
			_syncDate = syncDate;
			_keysOnly = keysOnly;

			List<ReplExplorerData> un = new List<ReplExplorerData>();
			// BuildExplorerData adds nothing if this exact query was built before on this
			// instance; GetDataSpecific then returns at once and results stays unchanged.
			BuildExplorerData(ref un, conn, table, keyColumn, oid, ref results, goBackwards);
			GetDataSpecific(un, conn, ref results, cacheClientUid);
		}


		protected void GetDataSpecific(List<ReplExplorerData> listOfQueries, SqlConnection conn, ref DataSet results, Guid cacheMachineUid)
		{
			// An empty list ends the recursion, which happens once a round queues no new queries.
			if (listOfQueries.Count == 0)
				return;

			StringBuilder queryHeader = new StringBuilder();
			// May remove queries and rewrite others, and fills queryHeader with table variable
			// declarations that must come before the statements that read them.
			OptimizeQuereies(conn.Database, ref listOfQueries, ref queryHeader);

			StringBuilder queryBuilder = queryHeader;
			foreach (ReplExplorerData data in listOfQueries)
			{
				queryBuilder.Append(data.sql);
				queryBuilder.Append("\r\n");
			}

			List<ReplExplorerData> followOnQueries = new List<ReplExplorerData>();
			using (SqlDataAdapter da = new SqlDataAdapter(queryBuilder.ToString(), conn))
			{                
                using (PrmDataSet ds = new PrmDataSet())
				{
					// Fill names result sets in batch order, so ds.Tables[i] matches
					// listOfQueries[i] only while each query yields one result set and the header
					// yields none.
					da.Fill(ds);

					for (int i = 0; i < listOfQueries.Count; i++)
					{
						DataTable dataTable = ds.Tables[i];

						ReplExplorerData data = listOfQueries[i];
						// Must run before StoreResults, because it removes seen and unchanged rows
						// from dataTable and queues queries for related rows into followOnQueries.
						ProcessTableResultsSpecific(followOnQueries, conn, dataTable, data.tableName, data.oid, data.goBackwards, ref results, cacheMachineUid);
						StoreResults(dataTable, data.tableName, results);
					}
				}
			}

			// Runs the queries found in this round as one new batch; the visited check in
			// BuildSqlSpecific keeps the recursion from repeating a query.
			GetDataSpecific(followOnQueries, conn, ref results, cacheMachineUid);
		}

        protected void StoreResults(DataTable table, string tablename, DataSet results)
        {
            if (table.Rows.Count == 0)
                return;

            // Rows for a table already in results are copied in one by one; otherwise the whole
            // table is merged in.
            if (results.Tables.Contains(tablename))
            {
                DataTable existingTable = results.Tables[tablename];
                foreach (DataRow row in table.Rows)
                {
                    existingTable.ImportRow(row);
                }
            }
            else
            {
                string originalTableName = table.TableName;
                // Merge matches tables by name, and the adapter names result sets Table, Table1
                // and so on, so the table is renamed for the merge and then given its old name
                // back.
                table.TableName = tablename;
                results.Merge(table);
                table.TableName = originalTableName;
            }

        }
		protected void GetThingsIDependOn(List<ReplExplorerData> listOfQueries, SqlConnection conn, string table, DataRow row, ref DataSet results, bool goBackwards, Guid cacheMachineUid)
		{
			List<string> allKeys = new List<string>();
			List<string> refTables = new List<string>();
			List<string> keyColumns = new List<string>();
			_ru.DBInfo.GetForeignKeys(table, allKeys, refTables, keyColumns);

			for (int i = 0; i < allKeys.Count; i++)
			{
				// Null foreign keys are skipped; a non-null value must be a Guid or the cast below
				// throws.
				if (_ru.ShouldFollow(table, refTables[i], false, false, conn, cacheMachineUid) && (row[allKeys[i]] != DBNull.Value))
				{
					System.Guid fkOid = (Guid)row[allKeys[i]];

                    // Uses the same format as the row key in ProcessTableResultsSpecific, so when
                    // keyColumns[i] is the referenced table's primary key, a row already processed
                    // is not queried again.
                    string visitedKey = refTables[i] + fkOid.ToString() + keyColumns[i];
					if (!_visited.ContainsKey(visitedKey))
					{
						BuildExplorerData(ref listOfQueries, conn, refTables[i], keyColumns[i], fkOid, ref results, goBackwards);
					}
				}
			}
		}

		protected void GetThingsThatDependOnMe(List<ReplExplorerData> listOfQueries, SqlConnection conn, string table, DataRow row, ref DataSet results, bool goBackwards, Guid cacheMachineUid)
		{
			List<string> refTables = new List<string>();
			List<string> keyColumns = new List<string>();
			_ru.DBInfo.GetForeignKeysToMe(table, refTables, keyColumns);

			for (int i = 0; i < refTables.Count; i++)
			{
				if (_ru.ShouldFollow(table, refTables[i], true, false, conn, cacheMachineUid))
				{
					// Referencing tables are matched against the first primary key column of this
					// row.
					System.Guid fkOid = (Guid)row[_ru.DBInfo.GetPrimaryKey(table)[0]];
					BuildExplorerData(ref listOfQueries, conn, refTables[i], keyColumns[i], fkOid, ref results, goBackwards);
				}
			}
		}

		protected void BuildExplorerData(ref List<ReplExplorerData> listOfQueries, SqlConnection conn, string table, string keyColumn, Guid oid, ref DataSet results, bool goBackwards)
		{
			string sql = BuildSqlSpecific(conn, table, keyColumn, oid);
			// Empty means this exact SQL was already built, so nothing is queued.
			if (sql == string.Empty)
				return;

			ReplExplorerData data = new ReplExplorerData();
			data.goBackwards = goBackwards;
			data.oid = oid;
			data.tableName = table;
			data.keyColumn = keyColumn;
			data.sql = sql;

			listOfQueries.Add(data);
		}

		protected string BuildSqlSpecific(SqlConnection conn, string table, string keyColumn, Guid oid)
		{
			StringBuilder sql = new StringBuilder();
			_ru.BuildSelectStatement(conn, table, ref sql, _isCacheClient, _cacheClientUid, _rootTable != "Message", _keysOnly);

			// OptimizeQuereies relies on the statement ending in exactly this clause when it swaps
			// the clause for an IN lookup.
			sql.AppendFormat("WHERE {0} = '{1}'", keyColumn, oid.ToString());

			// if we have visited this query before then don't do it again
			// if we have done this query before and we already have all the rows returned, we don't have to do it again.
			string key = sql.ToString();
			// The full SQL text is the visited key, so the same table, key column and oid with the
			// same select flags is queried only once.
			if (_visited.ContainsKey(key))
				return string.Empty;

			_visited[key] = true;
			return key;
		}

		protected void ProcessTableResultsSpecific(List<ReplExplorerData> listOfQueries, SqlConnection conn,
			DataTable dataTable, string tableName, Guid oid, bool goBackwards,
			ref DataSet results, Guid cacheMachineUid)
		{
			// remove any rows we have already seen and process new ones
			List<DataRow> rowsToRemove = new List<DataRow>();
			string primaryKey = _ru.DBInfo.GetPrimaryKey(tableName)[0];
			foreach (DataRow row in dataTable.Rows)
			{
				// Primary keys are read as Guid, and only the first primary key column counts.
				System.Guid rowOid = (Guid)row[primaryKey];
				string visitedKey = tableName + rowOid.ToString() + primaryKey;
				if (_visited.ContainsKey(visitedKey))
				{
					rowsToRemove.Add(row);
					continue;
				}

				// if we are only getting keys, then we have already been processed, since we got all the rows the first time
                if (!_keysOnly && PRMReplicationUtil.GetMaxModifiedDate(row) <= _lastSyncDate)
                {
                    rowsToRemove.Add(row);
                }
				_visited[visitedKey] = true;

				GetThingsIDependOn(listOfQueries, conn, tableName, row, ref results, goBackwards, cacheMachineUid);

				// Dependent rows are followed when ShouldFollow allows it for this table, and
				// always for the query whose oid is the root oid.
				if (PRMReplicationUtil.Instance(conn).ShouldFollow(string.Empty, tableName, false, true, conn, cacheMachineUid) || oid == _rootOid)
				{
					GetThingsThatDependOnMe(listOfQueries, conn, tableName, row, ref results, goBackwards, cacheMachineUid);
				}
			}

			// Removal happens after the loop because changing Rows while enumerating it throws.
			foreach (DataRow row in rowsToRemove)
			{
				dataTable.Rows.Remove(row);
			}
		}

		protected void OptimizeQuereies(string dBPrefix, ref List<ReplExplorerData> listOfQueries, ref StringBuilder queryHeader)
		{
			Hashtable tableVariableNames = new Hashtable();
			// Walks backwards so that each group is merged into its last query, while earlier
			// members are marked GuidDone and removed when the loop reaches them. Example:
			// [A(k,g1), B, A(k,g2)] gives g2's query an IN over @repl_temp2 holding g1 and g2,
			// then drops g1's query, leaving [B, A].
			for (int i = listOfQueries.Count - 1; i >= 0; i--)
			{
				List<System.Guid> guids = new List<Guid>();
				ReplExplorerData data = listOfQueries[i];

				if (data.oid == ReplicationConstants.GuidDone)
				{
					listOfQueries.RemoveAt(i);
					continue;
				}

				// for now there is a problem with attachments if we do an in-clause, it fails
				if (data.tableName == "RawAttachment" || data.tableName == "Attachment")
					continue;

				for (int j = i - 1; j >= 0; j--)
				{
					ReplExplorerData queryToCompare = listOfQueries[j];

					if (queryToCompare.tableName == data.tableName && queryToCompare.keyColumn == data.keyColumn && data.goBackwards == queryToCompare.goBackwards)
					{
						guids.Add(queryToCompare.oid);
						queryToCompare.oid = ReplicationConstants.GuidDone;
					}
				}

				// if we have gotten here and we found things to concatenate
				if (guids.Count > 0)
				{
					guids.Add(data.oid);
					string tableVariableSql = BuildTableVariable(guids);

					// Groups with the same oid list share one table variable, because the lookup
					// key is the declaration text before the placeholder is filled in.
					string tableVariableName = tableVariableNames[tableVariableSql] as string;
					if (tableVariableName == null)
					{
						tableVariableName = string.Format("@repl_temp{0}", i.ToString());
						tableVariableNames[tableVariableSql] = tableVariableName;
					}

					// The group's oids now come from the table variable, so the original
					// WHERE clause is replaced with a lookup in it.
					string whereClause = string.Format("WHERE {0} = '{1}'", data.keyColumn, data.oid.ToString());
					// Cuts off the WHERE clause that BuildSqlSpecific appended, which must match
					// this format exactly.
					data.sql = data.sql.Substring(0, data.sql.Length - whereClause.Length) +
						string.Format("WHERE {0} IN (SELECT ID FROM {1})", data.keyColumn, tableVariableName);
				}
			}

			foreach (string tableVariableSql in tableVariableNames.Keys)
			{
				string tableVariableName = tableVariableNames[tableVariableSql] as string;
				// Each declaration gets its variable name here, once per distinct oid list.
				queryHeader.Append(tableVariableSql.Replace("@NAME_PLACEHOLDER", tableVariableName));
			}
		}

		protected string BuildTableVariable(System.Collections.Generic.List<System.Guid> guids)
		{
			StringBuilder sql = new StringBuilder();
			sql.Append("DECLARE @NAME_PLACEHOLDER TABLE(id UniqueIdentifier)\r\n");

			foreach (System.Guid guid in guids)
			{
				sql.AppendFormat("INSERT INTO @NAME_PLACEHOLDER SELECT '{0}'\r\n", guid.ToString());
			}

			sql.Append("\r\n\r\n");

			return sql.ToString();
		}
	}

	public class ReplExplorerData
	{
		public string tableName;
		public string keyColumn;
		/// <summary>
		/// Set to GuidDone when OptimizeQuereies folds this query into a later one.
		/// </summary>
		public System.Guid oid;
		public string sql;
		public bool goBackwards;
	}
}
