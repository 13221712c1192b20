using System;
using System.Xml.Linq;

using Neo.Core;

using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch
{
    /// <summary>
    /// Access to statement batch processes and their statement documents.
    /// </summary>
    public interface IStatementBatchProcessRepository
    {
        /// <summary>
        /// Gets the statement document as a byte array.
        /// </summary>
        /// <param name="objectContext">Object Context</param>
        /// <param name="batchProcessDetailUid">Uniqueidentifier of the batch process detail that created the statement document.</param>
        /// <returns>Byte array of the document.</returns>
        byte[] GetStatementDocument(ObjectContext objectContext, Guid batchProcessDetailUid);

        /// <summary>
        /// Gets the statement document xml document.
        /// </summary>
        /// <param name="objectContext">Object context</param>
        /// <param name="batchProcessDetailUid">Uniqueidentifier of the batch process detail that created the statement document.</param>
        /// <returns></returns>
        XElement GetStatementXml(ObjectContext objectContext, Guid batchProcessDetailUid);

        /// <summary>
        /// Looks up the statement batch detail that belongs to the given batch process detail
        /// rather than by its own uid.
        /// </summary>
        StatementBatchDetail FindStatementBatchDetailFromBatchProcessDetail(ObjectContext objectContext, Guid batchProcessDetailUid);

        /// <summary>
        /// Looks up a statement batch detail by its own uid, not by a batch process detail uid.
        /// </summary>
        StatementBatchDetail FindStatementBatchDetail(ObjectContext objectContext, Guid statementBatchDetailUid);

        BatchProcessDetail FindBatchProcessDetail(ObjectContext objectContext, Guid batchProcessDetailUid);

        /// <summary>
        /// Fetches everything needed to print this statement document.
        /// </summary>
        /// <param name="objectContext">Object context</param>
        /// <param name="batchProcessDetailUid">Uniqueidentifier of the batch process detail that created the statement document.</param>
        /// <returns>StatementBatchContent.</returns>
        StatementBatchContent GetStatementDocumentForPrinting(ObjectContext objectContext, Guid batchProcessDetailUid);

        /// <summary>
        /// Convert XMl to StatementBatchProcessDocument.
        /// </summary>
        /// <param name="xml">Xml</param>
        /// <returns></returns>
        StatementBatchProcessDocument XmlToStatementBatchProcessDocument(string xml);

        /// <summary>
        /// Reads the status of the batch process that owns the given batch process detail.
        /// </summary>
        BatchProcessBase.Statuss GetBatchProcessStatus(ObjectContext objectContext, Guid batchProcessDetailUid);

        /// <summary>
        /// Updates the batch process completion status when needed.
        /// </summary>
        /// <param name="objectContext">Object context</param>
        /// <param name="batchProcessDetailUid">Uniqueidentifier of the batch process detail that created the statement document.</param>
        /// <returns></returns>
        bool UpdateBatchProcessCompletionStatusIfNeeded(ObjectContext objectContext, Guid batchProcessDetailUid);

        /// <summary>
        /// Tells whether a statement document already exists for this batch process detail, so
        /// callers can avoid generating it twice.
        /// </summary>
        bool HasStatementDocumentBeenGenerated(ObjectContext objectContext, Guid batchProcessDetailUid);

        /// <summary>
        /// This takes a statement batch detail uid, unlike most members here, which take a batch
        /// process detail uid.
        /// </summary>
        void SetCompletionStatus(ObjectContext objectContext, Guid statementBatchDetailUid, StatementBatchDetailBase.CompletionStatuss completionStatus);

        /// <summary>
        /// Takes the batch process uid itself, not a detail uid, and returns every statement detail
        /// row under it.
        /// </summary>
        IEntityObjectList<ViewBatchProcessDetailStatements> FetchStatementDetails(ObjectContext objectContext, Guid batchProcessUid);
    }
}
