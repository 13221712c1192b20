/*
 * Models an AR batch owned by an owner key and offers three ways to get one. A batch can be
 * created in the caller's context and saved with the caller's work. It can be created or deleted
 * at once in a sibling context that saves on its own. Or the owner's first batch that still takes
 * entries can be found, with a new one created if asked. A batch takes entries only while it is
 * open and not closed, locked or inactive. ARBatchInfo carries the key and name out of the sibling
 * context, which is disposed before the caller sees them.
 */
using System;
using Neo.Core;
using Neo.Framework;
using System.Linq;
using cyviRix.Framework.Reporting;

namespace cyviRix.Prm.BusinessObject
{
    public class ARBatch : EntityObject
    {
        public ARBatchStateEnum ARBatchState { get { return GetValue<ARBatchStateEnum>(); } set { SetValue(value); } }
        public Guid ARBatchUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsClosed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsLocked { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsOpen { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime GLDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid OwnerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        public string Description { get { return GetValue<string>(); } set { SetValue(value); } }

        /// <summary>An open (not closed, locked or inactive) batch takes new entries.</summary>
        public bool IsAvailable { get { return IsOpen && !IsClosed && !IsLocked && !Inactive; } }

        /// <summary>A new batch in the context (saved with it).</summary>
        public static ARBatch CreateBatch(ObjectContext context, string name, bool isOpen, NeoDate glDate, string description, Guid ownerUid, WorkflowLog workflowLog)
        {
            ARBatch batch = new ARBatchFactory(context).CreateObject();
            batch.Name = name;
            batch.IsOpen = isOpen;
            // A null NeoDate, or one without a value, falls back to today's date at midnight.
            batch.GLDate = glDate != null && glDate.HasValue ? glDate.DateTime : DateTime.Today;
            batch.Description = description;
            batch.OwnerUid = ownerUid;
            // The log line is added before anything is saved, and logging is skipped when no log
            // is passed.
            workflowLog?.Add(string.Format("Created AR batch {0}", name), true);
            return batch;
        }

        /// <summary>A new batch saved at once in a context of its own, so that its key can be used before the caller saves.</summary>
        public static ARBatchInfo CreateBatchImmediately(ObjectContext context, string name, bool isOpen, NeoDate glDate, string description, Guid ownerUid, bool isLocked, WorkflowLog workflowLog)
        {
            using (ObjectContext batchContext = context.CreateSiblingContext())
            {
                ARBatch batch = CreateBatch(batchContext, name, isOpen, glDate, description, ownerUid, workflowLog);
                // Locking is set only on this path, after CreateBatch. A batch created locked is
                // therefore never picked by GetValidARBatch.
                batch.IsLocked = isLocked;
                batchContext.SaveChanges();
                // Only key and name are copied out, because the entity belongs to batchContext,
                // which the using block disposes on return.
                return new ARBatchInfo { ARBatchUid = batch.ARBatchUid, Name = batch.Name };
            }
        }

        /// <summary>Deletes the batch at once (saved in a context of its own).</summary>
        public static void RemoveBatchImmediately(ObjectContext context, Guid arBatchUid, WorkflowLog workflowLog)
        {
            using (ObjectContext batchContext = context.CreateSiblingContext())
            {
                ARBatch batch = new ARBatchFactory(batchContext).FindObject(arBatchUid);
                // An unknown key is ignored: nothing is deleted, saved or logged.
                if (batch == null)
                    return;
                batch.Delete();
                batchContext.SaveChanges();
                // The entry is logged only after the deletion has been saved.
                workflowLog?.Add(string.Format("Removed AR batch {0}", batch.Name), true);
            }
        }

        /// <summary>The owner's first batch that takes entries; with <paramref name="createIfNone"/> a new one when there is none.</summary>
        public static ARBatch GetValidARBatch(Guid ownerUid, ObjectContext context, string batchName, out bool newBatchCreated, bool createIfNone, WorkflowLog workflowLog)
        {
            newBatchCreated = false;
            // Loads every batch of the owner and takes the first available one in the order the
            // query returns. Closed, locked, inactive or not-open batches are skipped.
            ARBatch batch = new ARBatchFactory(context).Find("OwnerUid = {0}", ownerUid).FirstOrDefault(b => b.IsAvailable);
            if (batch == null && createIfNone)
            {
                // The new batch is open and dated today, and it lives in the caller's context, so
                // it is saved only when the caller saves. Without a name it is called "Batch "
                // followed by today's date in the current culture's short format.
                batch = CreateBatch(context, batchName ?? "Batch " + DateTime.Today.ToShortDateString(), true, NeoDate.Today, null, ownerUid, workflowLog);
                newBatchCreated = true;
            }
            return batch;
        }
    }

    public class ARBatchFactory : ObjectFactory<ARBatch>
    {
        /// <summary>
        /// Creates and finds ARBatch objects within the context it was built with.
        /// </summary>
        public ARBatchFactory(ObjectContext context) : base(context) { }
    }

    /// <summary>Key and name of a batch created by <see cref="ARBatch.CreateBatchImmediately"/>.</summary>
    public class ARBatchInfo
    {
        public Guid ARBatchUid { get; set; }
        public string Name { get; set; }
    }

    public enum ARBatchStateEnum
    {
        /// <summary>
        /// Open is 0, so it is also the state of a batch whose state was never set.
        /// </summary>
        Open = 0
    }
}
