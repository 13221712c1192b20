/*
 * Declares the operations a statement batch processor performs on sets of batch process detail
 * records: submitting them, creating their attachments and marking them complete. It also declares
 * an email notice for a single account responsible party. Every member except the completion check
 * after attachment creation returns a StatementActionResult carrying any errors; that check
 * returns nothing.
 */
using System;
using System.Collections.Generic;
using cyviRix.Framework;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.BatchProcessHandlers.Statements
{
  /// <summary>
  /// Members that act on details take an ObjectContext with an ICollection&lt;Guid&gt; of detail
  /// uids, so one call covers many records. SendStatementAvailableEmail instead takes an IDBContext
  /// and a single account responsible party uid.
  /// </summary>
  public interface IStatementActions
  {
    /// <summary>
    /// Called with the batch processor for the statements is submitting the details for submission
    /// </summary>
    /// <param name="objectContext">The object context for the statement handling</param>
    /// <param name="batchProcessDetailUids">The set of records to submit</param>
    /// <returns>A statement action result with a list of errors (or none if successful)</returns>
    StatementActionResult Submit(ObjectContext objectContext, ICollection<Guid> batchProcessDetailUids);

    /// <summary>
    /// Called with the batch processor for the statements is creating the attachments
    /// </summary>
    /// <param name="objectContext">The object context for the statement handling</param>
    /// <param name="batchProcessDetailUids">The set of records to submit</param>
    /// <returns>A statement action result with a list of errors (or none if successful)</returns>
    StatementActionResult CreateAttachments(ObjectContext objectContext, ICollection<Guid> batchProcessDetailUids);

    /// <summary>
    /// Sends a new statements available email to the specified account responsible party
    /// </summary>
    /// <param name="dbContext">The database context</param>
    /// <param name="accountResponsiblePartyUid">The responsible party account that the statement is for</param>
    /// <returns>A statement action result with a list of errors (or none if successful)</returns>
    StatementActionResult SendStatementAvailableEmail(IDBContext dbContext, Guid accountResponsiblePartyUid);

    /// <summary>
    /// Sets the batch process detail records to completed if there are no attachments to create
    /// </summary>
    /// <param name="objectContext">The object context for the statement handling</param>
    /// <param name="batchProcessDetailUids">The set of records to submit</param>
    /// <returns>A statement action result with a list of errors (or none if successful)</returns>
    StatementActionResult SetCompleteOnExportIfDone(ObjectContext objectContext, ICollection<Guid> batchProcessDetailUids);

    /// <summary>
    /// Checks to see if a batch process detail is done after an attachment creation detail is completed
    /// </summary>
    /// <param name="objectContext">The object context for the actions</param>
    /// <param name="batchProcessDetailUids">The set of details to check</param>
    void SetCompletedOnAttachmentCreationIfDone(ObjectContext objectContext, ICollection<Guid> batchProcessDetailUids);
  }
}
