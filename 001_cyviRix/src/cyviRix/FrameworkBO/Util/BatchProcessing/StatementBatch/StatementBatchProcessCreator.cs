using System;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch
{
    /// <summary>
    /// Creates statement batch processes (partner and ClearGage statements) and the batch detail of each statement.
    /// Nothing is saved here: the caller saves its context.
    /// </summary>
    public class StatementBatchProcessCreator
    {
        /// <summary>
        /// A new, not started statement batch named "&lt;prefix&gt; &lt;date&gt;" (100 characters at most); startBatchProcess makes
        /// its details start on their own after the summary. Null when the statement batch type is not configured.
        /// </summary>
        public BatchProcess Create(ObjectContext objectContext, bool startBatchProcess, string batchNamePrefix)
        {
            if (new ListBatchProcessTypeFactory(objectContext).FindObject(SystemGuid.StatementsBatchProcessTypeUid) == null)
            {
                return null;
            }
            BatchProcess batchProcess = new BatchProcessFactory(objectContext).CreateObject(Guid.NewGuid());
            batchProcess.BatchProcessTypeUid = SystemGuid.StatementsBatchProcessTypeUid;
            batchProcess.Status = BatchProcess.Statuss.NotStarted;
            batchProcess.AutoStartDetail = startBatchProcess;
            batchProcess.CreatedDateTime = DateTime.Now;
            string name = ((batchNamePrefix ?? string.Empty) + " " + batchProcess.CreatedDateTime.ToString("g")).Trim();
            batchProcess.Name = name.Length > 100 ? name.Substring(0, 100) : name;
            return batchProcess;
        }

        /// <summary>The batch detail of one statement: its Uid is the StatementBatchDetail's, and it starts selected.</summary>
        public BatchProcessDetail CreateBatchProcessDetail(ObjectContext objectContext, Guid batchProcessUid, Guid statementBatchDetailUid)
        {
            BatchProcessDetail batchProcessDetail = new BatchProcessDetailFactory(objectContext).CreateObject(Guid.NewGuid());
            batchProcessDetail.BatchProcessUid = batchProcessUid;
            batchProcessDetail.Uid = statementBatchDetailUid;
            batchProcessDetail.Selected = true;
            return batchProcessDetail;
        }
    }
}
