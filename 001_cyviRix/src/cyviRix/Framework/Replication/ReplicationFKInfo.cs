/*
 * Retries rows that failed to replicate because of foreign key constraints by pairing failing
 * child rows with their parent rows. GetRetryDataRows keeps only the retryable failures in
 * toTryAgains and looks each constraint up in the rule config XML loaded by the constructor. It
 * appends parent and child rows to rowsToTryAgain and then removes the handled entries from
 * toTryAgains. When the parent table also references the child table, the child's foreign key is
 * nulled in the DataRow and an UPDATE that writes it back is queued in UpdateCommand. These
 * commands are not executed here, so read UpdateCommand before Dispose discards it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Data;
using System.Data.SqlClient;
using log4net;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Replication;

namespace cyviRix.Framework.Replication
{
    public class ReplicationFKInfo : IDisposable
    {
        #region Member
        private IReplicationDBInfo _DBInfo;
        private ILog _logger;
        /// <summary>
        /// Commands queued by GetRetryDataRows. The list is not cleared between calls, and the
        /// commands are never given a connection or executed in this class.
        /// </summary>
        private List<SqlCommand> _updateCommand = null;
        /// <summary>
        /// Rule config queried by every XPath below. Its tables/table elements carry a name
        /// attribute, and their child/reference elements carry name, local, foreignTable and
        /// foreign attributes.
        /// </summary>
        private XmlDocument _ruleConfigDocument;
        #endregion

        #region Constructors
        public ReplicationFKInfo(IReplicationDBInfo DBInfo, ILog logger)
        {
            _DBInfo = DBInfo;
            _logger = logger;
            _updateCommand = new List<SqlCommand>();
            _ruleConfigDocument = Framework.NeoWrapper.ReplicationRuleConfig.GetConfigXmlWithEntityMapValidation();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns rowsToTryAgain.Count, which includes any entries already in the list before the
        /// call. It returns 0 without touching rowsToTryAgain when there is no retryable failure.
        /// It also returns 0, after clearing that list, when a referenced table is missing from
        /// orderedTableList. toTryAgains is changed in place. A constraint missing from the config
        /// throws out of the method, while errors inside the per-row loop are logged and the row is
        /// skipped.
        /// </summary>
        public int GetRetryDataRows(Context.DBContext dbContext, IEnumerable<DataTable> orderedTableList, List<TryAgainInfo> toTryAgains, ref List<TryAgainInfo> rowsToTryAgain)
        {
            List<Exception> exceptions = null;
            List<IGrouping<String, TryAgainInfo>> tryAgainGroupInfo = null;
            List<DataRow> handledRows = null;
            List<string> fkRelations = null;
            try
            {
                if (toTryAgains != null && toTryAgains.Count() > 0)
                {
                    // The group key is the full ToString text of the exception, message included.
                    // This lets the later Contains checks find a constraint name inside the key.
                    // Rows whose exceptions render the same text share one group.
                    tryAgainGroupInfo = toTryAgains.Where(s => ReplicationExceptionUtil.IsRetryableException(s.FaultException)).GroupBy(s => s.FaultException.ToString()).ToList();
                    if (tryAgainGroupInfo != null && tryAgainGroupInfo.Count() > 0)
                    {
                        exceptions = toTryAgains.Where(s => ReplicationExceptionUtil.IsRetryableException(s.FaultException)).Select(s => s.FaultException).ToList();
                    }
                }
                if (tryAgainGroupInfo == null || tryAgainGroupInfo.Count() <= 0 || exceptions == null || exceptions.Count <= 0)
                {
                    return 0;
                }
                handledRows = new List<DataRow>();
                // Each string in fkRelations is used both as a reference name in the rule config
                // and as text searched for inside the group keys.
                fkRelations = ReplicationExceptionUtil.FKRelations(exceptions);

                foreach (string fkRelation in fkRelations)
                {

                    // Finds the table that declares this constraint. For a constraint
                    // FK_Child_Parent declared under table Child, tableName becomes Child. The
                    // reference's local, foreignTable and foreign attributes then give the child
                    // column, the parent table and the parent column.
                    string replicationConfigXPath = string.Format("tables/table[child/reference[@name=\"{0}\"]]", fkRelation);
                    XmlElement replicationConfigXmlElement = (XmlElement)_ruleConfigDocument.SelectSingleNode(replicationConfigXPath);
                    if (replicationConfigXmlElement == null)
                    {
                        // This throw sits outside the per-row try, so it ends the whole call. Only
                        // the finally block runs.
                        throw new ApplicationException(string.Format("Unable to find foreign key constraint '{0}' in replication rule config XML.", fkRelation));
                    }
                    string tableName = replicationConfigXmlElement.GetAttribute("name");
                    replicationConfigXPath = string.Format("child/reference[@name=\"{0}\"]", fkRelation);
                    XmlElement replicationConfigChildReferencesXmlElement = (XmlElement)replicationConfigXmlElement.SelectSingleNode(replicationConfigXPath);
                    if (replicationConfigChildReferencesXmlElement == null)
                    {
                        throw new ApplicationException(string.Format("Unable to find foreign key constraint '{0}', table '{1}' in replication rule config XML.", fkRelation, tableName));
                    }
                    string referencingColumnName = replicationConfigChildReferencesXmlElement.GetAttribute("local");
                    string referencedTableName = replicationConfigChildReferencesXmlElement.GetAttribute("foreignTable");
                    string referencedColumnName = replicationConfigChildReferencesXmlElement.GetAttribute("foreign");

                    // If the parent table is not in this batch, no pairing is possible. Every
                    // retry entry built so far is discarded, including entries from constraints
                    // handled earlier in the loop.
                    if (!orderedTableList.Any(s => s.TableName.Equals(referencedTableName)))
                    {
                        rowsToTryAgain.Clear();
                        return 0;
                    }

                    // Only the first group whose exception text contains the constraint name is
                    // used for this constraint, even if other groups also mention it.
                    var handledRowsTemp = tryAgainGroupInfo.FirstOrDefault(s => s.Key.Contains(fkRelation)).Select(s => s.Row);

                    // handledRowsTemp is a deferred query, so Count and ElementAtOrDefault
                    // enumerate the group again on every pass. The groups themselves do not change
                    // inside this loop.
                    for (int i = 0; i < handledRowsTemp.Count(); i++)
                    {
                        DataRow dataRow = handledRowsTemp.ElementAtOrDefault(i);
                        try
                        {
                            // A row already paired under an earlier constraint is skipped so it is
                            // not queued twice. DataRow does not override Equals, so this is
                            // reference equality.
                            if (handledRows.Exists(s => s.Equals(dataRow)))
                            {
                                continue;
                            }
                            // Rows whose foreign key is null or not a Guid are never added to
                            // handledRows, so they stay in toTryAgains.
                            if (!dataRow.IsNull(referencingColumnName) && dataRow[referencingColumnName] is Guid)
                            {
                                Guid referenceValue = (Guid)dataRow[referencingColumnName];

                                DataTable dataTable = orderedTableList.FirstOrDefault(s => s.TableName.Equals(referencedTableName));
                                if (dataTable == null)
                                {
                                    continue;
                                }
                                // Rows.Find searches by the parent DataTable's PrimaryKey, so that
                                // key must be set or Find throws; the row catch below logs that. A
                                // child whose parent row is not in this batch is skipped.
                                DataRow foreignRow = dataTable.Rows.Find(referenceValue);
                                if (foreignRow == null)
                                {
                                    continue;
                                }
                                string primaryKey = cyviRix.FrameworkBO.Replication.ReplicationConfigUtil.GetPrimaryKeyColumns(foreignRow.Table.TableName)[0];
                                // The parent is added once per table and first key column value,
                                // so several children of one parent share a single retry entry.
                                // The child row is added without a duplicate check.
                                if (!rowsToTryAgain.Exists(s => foreignRow.Table.TableName.Equals(s.Row.Table.TableName) && foreignRow[primaryKey].Equals(s.Row[primaryKey])))
                                {
                                    rowsToTryAgain.Add(new TryAgainInfo(foreignRow));
                                }
                                rowsToTryAgain.Add(new TryAgainInfo(dataRow));
                                handledRows.Add(foreignRow);
                                handledRows.Add(dataRow);

                                // tablePrimaryKeyName is the child table's first key column.
                                // referencedKeyValue is the parent's referenced column value,
                                // which equals the child's foreign key when that column is the
                                // parent's primary key. The child's own key value identifies the
                                // row for the UPDATE.
                                string tableNameTemp_CrossReferenced = tableName;
                                string tablePrimaryKeyName = cyviRix.FrameworkBO.Replication.ReplicationConfigUtil.GetPrimaryKeyColumns(tableNameTemp_CrossReferenced)[0];
                                Guid referencedKeyValue = (Guid)foreignRow[referencedColumnName];
                                Guid tableDataRowPrimaryKeyValueTemp = (Guid)dataRow[tablePrimaryKeyName];

                                IGrouping<string, TryAgainInfo> tryAgainInfoGroup = null;
                                string fkRelation_CrossReferenced = string.Empty;
                                // Looks for a reference declared on the parent table that points
                                // back at the child table's primary key, forming a two-table
                                // cycle. For Child to Parent via FK_Child_Parent, this would find
                                // a reference on Parent whose foreignTable is Child. Cycle
                                // handling goes on only if that reference's name also appears in a
                                // retry group's exception text.
                                replicationConfigXPath = string.Format("tables/table[@name=\"{0}\"]/child/reference[@foreignTable=\"{1}\" and @foreign=\"{2}\"]", referencedTableName, tableName, tablePrimaryKeyName);
                                XmlElement replicationConfigChildReferencesXmlElement_CrossReferenced = (XmlElement)_ruleConfigDocument.SelectSingleNode(replicationConfigXPath);
                                if (replicationConfigChildReferencesXmlElement_CrossReferenced != null)
                                {
                                    fkRelation_CrossReferenced = replicationConfigChildReferencesXmlElement_CrossReferenced.GetAttribute("name");
                                    if (!string.IsNullOrEmpty(fkRelation_CrossReferenced))
                                    {
                                        tryAgainInfoGroup = tryAgainGroupInfo.FirstOrDefault(s => s.Key.Contains(fkRelation_CrossReferenced));
                                    }
                                }
                                if (tryAgainInfoGroup == null || tryAgainInfoGroup.Count() <= 0)
                                {
                                    //the data is not cross referenced with another table data 
                                    continue;
                                }
                                IEnumerable<DataRow> dataRows_CrossReferenced = null;
                                if (tryAgainInfoGroup != null && tryAgainInfoGroup.Count() > 0)
                                {
                                    dataRows_CrossReferenced = tryAgainInfoGroup.Select(s => s.Row);
                                }
                                if (dataRows_CrossReferenced == null || dataRows_CrossReferenced.Count() <= 0)
                                {
                                    continue;
                                }
                                // Reads the reverse reference's columns by looking it up again by
                                // name. The throws here are inside the row try, so they are only
                                // logged, and the row keeps its pairing without an UPDATE.
                                replicationConfigXPath = string.Format("tables/table[child/reference[@name=\"{0}\"]]", fkRelation_CrossReferenced);
                                XmlElement replicationConfigXmlElement_CrossReferenced = (XmlElement)_ruleConfigDocument.SelectSingleNode(replicationConfigXPath);
                                if (replicationConfigXmlElement_CrossReferenced == null)
                                {
                                    throw new ApplicationException(string.Format("Unable to find cross referenced table foreign key constraint '{0}' in replication rule config XML.", fkRelation_CrossReferenced));
                                }
                                string tableName_CrossReferenced = replicationConfigXmlElement_CrossReferenced.GetAttribute("name");
                                replicationConfigXPath = string.Format("child/reference[@name=\"{0}\"]", fkRelation_CrossReferenced);
                                XmlElement replicationConfigChildReferencesXmlElement_CrossReferenced2 = (XmlElement)replicationConfigXmlElement_CrossReferenced.SelectSingleNode(replicationConfigXPath);
                                if (replicationConfigChildReferencesXmlElement_CrossReferenced2 == null)
                                {
                                    throw new ApplicationException(string.Format("Unable to find cross referenced foreign key constraint '{0}', table '{1}' in replication rule config XML.", fkRelation, tableName));
                                }
                                string referencingColumnName_CrossReferenced = replicationConfigChildReferencesXmlElement_CrossReferenced2.GetAttribute("local");
                                string referencedTableName_CrossReferenced = replicationConfigChildReferencesXmlElement_CrossReferenced2.GetAttribute("foreignTable");
                                string referencedColumnName_CrossReferenced = replicationConfigChildReferencesXmlElement_CrossReferenced2.GetAttribute("foreign");

                                // Picks, from the rows that failed on the reverse constraint, one
                                // whose table is the reverse reference's foreignTable and whose
                                // reverse local column holds a non-null Guid equal to
                                // referencedKeyValue. It also requires the child's column named by
                                // the reverse foreign attribute to be a non-null Guid equal to the
                                // child's key value. If a named column is absent, the column
                                // lookup returns null and the expression throws, which the row
                                // catch logs.
                                foreignRow = dataRows_CrossReferenced.FirstOrDefault(s => s.Table.TableName.Equals(referencedTableName_CrossReferenced) &&
                                                                                             s.Table.Columns.OfType<DataColumn>().FirstOrDefault(t => t.ColumnName.Equals(referencingColumnName_CrossReferenced)).DataType == typeof(Guid) &&
                                                                                             !s.IsNull(s.Table.Columns.OfType<DataColumn>().FirstOrDefault(t => t.ColumnName.Equals(referencingColumnName_CrossReferenced))) &&
                                                                                             (Guid)s.Field<Guid>(s.Table.Columns.OfType<DataColumn>().FirstOrDefault(t => t.ColumnName.Equals(referencingColumnName_CrossReferenced))) is Guid &&
                                                                                             referencedKeyValue.Equals((Guid)(Guid)s.Field<Guid>(s.Table.Columns.OfType<DataColumn>().FirstOrDefault(t => t.ColumnName.Equals(referencingColumnName_CrossReferenced)))) &&
                                                                                             dataRow.Table.Columns.OfType<DataColumn>().FirstOrDefault(t => t.ColumnName.Equals(referencedColumnName_CrossReferenced)).DataType == typeof(Guid) &&
                                                                                            !dataRow.IsNull(dataRow.Table.Columns.OfType<DataColumn>().FirstOrDefault(t => t.ColumnName.Equals(referencedColumnName_CrossReferenced))) &&
                                                                                            (Guid)dataRow.Field<Guid>(dataRow.Table.Columns.OfType<DataColumn>().FirstOrDefault(t => t.ColumnName.Equals(referencedColumnName_CrossReferenced))) is Guid &&
                                                                                             tableDataRowPrimaryKeyValueTemp.Equals((Guid)(Guid)dataRow.Field<Guid>(dataRow.Table.Columns.OfType<DataColumn>().FirstOrDefault(t => t.ColumnName.Equals(referencedColumnName_CrossReferenced)))));

                                // With no match in the other direction, no UPDATE is queued and
                                // the child keeps its foreign key value.
                                if (foreignRow == null || rowsToTryAgain.Exists(s => s.Equals(foreignRow)))
                                {
                                    continue;
                                }

                                #region SQL Command
                                // For table Child, column ParentId and key ChildId, the text
                                // becomes UPDATE Child SET ParentId=@ParentId WHERE
                                // ChildId=@ChildId. Only the two values are passed as parameters;
                                // the table and column names come from the rule config.
                                string updateCommandText =
                                    string.Format("UPDATE {0}\r\n\tSET {1}=@{1}\r\nWHERE {2}=@{2}",
                                        tableName,
                                        referencingColumnName,
                                        tablePrimaryKeyName);

                                SqlCommand command = new SqlCommand(updateCommandText);
                                command.Parameters.AddWithValue("@" + referencingColumnName, referencedKeyValue);
                                command.Parameters.AddWithValue("@" + tablePrimaryKeyName, tableDataRowPrimaryKeyValueTemp);
                                // The command is only queued here; whoever reads UpdateCommand
                                // must supply the connection and run it.
                                _updateCommand.Add(command);
                                #endregion

                                // TryAgainInfo holds this same DataRow, so the entry already
                                // queued in rowsToTryAgain now carries a null foreign key. The
                                // retry can write the child without the reference, and the queued
                                // UPDATE later writes referencedKeyValue back for that key.
                                dataRow[referencingColumnName] = DBNull.Value;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one row is logged and the loop moves to the next row.
                            // Any list changes made for that row before the throw are kept.
                            Logging.LogError(_logger, String.Concat("Error occurs in ", this.GetType().ToString()), ex);
                        }
                    }
                }

                // Removes handled parents and children from toTryAgains, matching on table name
                // and first key column value, so they are not retried from that list as well. Only
                // the first match per handled row is removed. A parent that was never in
                // toTryAgains matches nothing.
                foreach (DataRow dataRow in handledRows)
                {
                    try
                    {
                        string primaryKey = cyviRix.FrameworkBO.Replication.ReplicationConfigUtil.GetPrimaryKeyColumns(dataRow.Table.TableName)[0];

                        TryAgainInfo tryAgainInfo = toTryAgains.FirstOrDefault(s => s.Row.Table.TableName.Equals(dataRow.Table.TableName) &&
                                                                                    s.Row[primaryKey].Equals(dataRow[primaryKey]));
                        if (tryAgainInfo != null)
                        {
                            toTryAgains.Remove(tryAgainInfo);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.LogError(_logger, String.Concat("Error occurs in ", this.GetType().ToString()), ex);
                    }
                }
            }
            finally
            {
                // Clears the local working lists on every exit path, including the early returns
                // and thrown exceptions.
                if (exceptions != null)
                {
                    exceptions.Clear();
                    exceptions = null;
                }
                tryAgainGroupInfo = null;
                if (handledRows != null)
                {
                    handledRows.Clear();
                    handledRows = null;
                }
                if (fkRelations != null)
                {
                    fkRelations.Clear();
                    fkRelations = null;
                }
            }
            return rowsToTryAgain.Count;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The live list of queued UPDATE commands, which grows across GetRetryDataRows calls and
        /// is null after Dispose.
        /// </summary>
        public List<SqlCommand> UpdateCommand
        {
            get { return _updateCommand; }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// After this, UpdateCommand returns null. A later GetRetryDataRows call that reaches the
        /// queueing step throws NullReferenceException, which the row catch logs.
        /// </summary>
        public void Dispose()
        {
            if (_updateCommand != null)
            {
                _updateCommand.Clear();
                _updateCommand = null;
            }
        }
        #endregion
    }

}
