/*
 * Holds per-batch-process counts that the stored procedure dbo.GetStatementBatchProcessCounts
 * returns as a single XML string. GetCountsForBatchProcess runs that procedure through
 * GetCountsFromDatabase and deserializes the XML into a new instance with
 * XElementObjectSerializer. A missing value, a database NULL or an empty string all produce null
 * instead of an instance.
 */
using System;
using System.Xml.Serialization;
using cyviRix.Framework.Xml;
using Neo.Core;
using Neo.Database;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.StatementBatch
{
    public class StatementBatchProcessCounts
    {
        public Guid BatchProcessUid { get; set; }
        public int AttachmentCount { get; set; }
        public int PortalOnlyCount { get; set; }
        public int PrintedCount { get; set; }
        public int SubmittedCount { get; set; }

        public static StatementBatchProcessCounts GetCountsForBatchProcess(ObjectContext objectContext, Guid batchProcessUid)
        {
            var counts = GetCountsFromDatabase(objectContext, batchProcessUid);

            // Callers must handle null when the batch process has no counts.
            if (string.IsNullOrEmpty(counts))
            {
                return null;
            }

            var processCount = XElementObjectSerializer.FromXmlString<StatementBatchProcessCounts>(counts);
            return processCount;
        }

        private static string GetCountsFromDatabase(ObjectContext objectContext, Guid batchProcessUid)
        {
            var cmd = new DbObjectContextCommand("dbo.GetStatementBatchProcessCounts");
            cmd.AddParameter("@BatchProcessUid", batchProcessUid);
            var val = objectContext.ExecuteScalar(cmd);
            // Both a missing scalar and DBNull become null. Any non-string value makes the cast
            // below throw InvalidCastException.
            if (val == null || val == DBNull.Value)
            {
                return null;
            }
            return (string) val;
        }
    }
}
