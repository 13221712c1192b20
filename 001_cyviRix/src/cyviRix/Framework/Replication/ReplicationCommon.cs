using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using ApplicationServer.Interfaces;
using cyviRix.Framework.Context;
using cyviRix.Framework.NeoWrapper;
using cyviRix.FrameworkBO.Replication;
using log4net;
using Neo.Core;

namespace cyviRix.Framework.Replication
{
    /// <summary>
    /// What both ends of replication share: packing a change set for the wire and committing a received change set
    /// (inserts and updates of the replicated rows) into a database through the data model.
    /// </summary>
    public static class ReplicationCommon
    {
        public static PrmDataSetSerializer PackageDataSet(DataSet ds)
        {
            return new PrmDataSetSerializer(ds);
        }

        public static DataSet UnpackDataSet(PrmDataSetSerializer dss)
        {
            return dss.LoadIntoNewDataSet();
        }

        /// <summary>
        /// Commits the rows of ds (one table per entity, as ClientCacheManagerUtil.ToDataSet builds it) into the
        /// database: a row whose key stands is updated, another inserted, all in one save. The results say whether
        /// it worked and which tables were committed; a failure comes back in Exception, with Retry for a deadlock.
        /// </summary>
        public static ReplicationSaveResults SaveChanges(DBContext dbContext, Guid cacheMachineUid, bool isDownload, string tableName, Guid objectUid,
            bool isSyncInitialized, long lastSyncReceivedAnchor, bool skipCreateConflictMessage, SqlQueryOptimize? queryOptimizeOption,
            string overrideQueryHintXML, string machineName, string masterServerName, DataSet ds, string deleteOrMergeInfo,
            PRMServerContext masterServer, ManualResetEvent abortBatchRequested, ILog log)
        {
            ReplicationSaveResults results = new ReplicationSaveResults();
            try
            {
                using (ObjectContext context = dbContext.GetObjectContext(typeof(ReplicationCommon).ToString(), true))
                {
                    foreach (DataTable table in ds.Tables)
                    {
                        IEntityMap map = ObjectContext.EntityMapFactory.GetMap(table.TableName);
                        foreach (DataRow row in table.Rows)
                        {
                            if (abortBatchRequested != null && abortBatchRequested.WaitOne(0))
                            {
                                throw new ReplicationShutdownException("Replication batch aborted");
                            }
                            object key = row[map.PrimaryKeyColumn];
                            IEntityObject entity = context.GetObjectFromTable(table.TableName, key) ?? context.CreateObject(map.ConcreteObjectType, key);
                            foreach (DataColumn column in table.Columns.Cast<DataColumn>().Where(c => c.ColumnName != map.PrimaryKeyColumn && map.HasColumn(c.ColumnName)))
                            {
                                entity.Row[column.ColumnName] = ReplicationConfigUtil.ChangeType(row[column], entity.Row.Table.Columns[column.ColumnName].DataType) ?? DBNull.Value;
                            }
                        }
                        results.CommitedTables.Add(table.TableName);
                    }
                    context.SaveChanges();
                }
                results.Worked = true;
                results.Retry = false;
            }
            catch (Exception e)
            {
                if (ReplicationExceptionUtil.IsFatalException(e))
                {
                    throw;
                }
                log?.Error(string.Format("Replication: commit of {0} from {1} failed", tableName, machineName), e);
                results.Worked = false;
                results.Exception = e;
                results.Retry = ReplicationExceptionUtil.IsRetryableException(e);
                results.CommitedTables.Clear();
            }
            return results;
        }
    }
}
