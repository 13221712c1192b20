using System;
using System.Collections.Generic;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;

namespace FrameworkBO.Server.Partner.Statements.Interfaces
{
    /// <summary>
    /// Data access for partner statement batches.
    /// </summary>
    public interface IPartnerStatementRepository
    {
        /// <summary>
        /// Returns the uid of the new batch process with a string. Each flag defaults to false, so
        /// by default parameters are reset, the batch is not archived on creation and the detail
        /// starts automatically.
        /// </summary>
        Tuple<Guid, string> CreateBatchProcess(ObjectContext objectContext, string batchParameters, string batchNamePrefix, bool disableParametersReset = false,
            bool archiveOnCreation = false, bool disableAutoStartDetail = false);

        /// <summary>
        /// This method should not be used unless it cannot be avoided
        /// To get the context, use methods from the interface.
        /// FReader -> IDBContext
        /// FWriter -> IFWriterCommand
        /// </summary>
        IDBContext GetDbContext();

        /// <summary>
        /// This method should not be used unless it cannot be avoided
        /// </summary>
        PRMServerContext GetPrmServerContext();

        /// <summary>
        /// Results for the statements of the batch process.
        /// </summary>
        List<PartnerStatementCreateResult> GetBatchProcessStatementResults(ObjectContext objectContext, Guid batchProcessUid);

        /// <summary>
        /// Uids of the batch details that have statements.
        /// </summary>
        List<Guid> GetListOfStatementBatchDetailWithStatements(ObjectContext objectContext, Guid batchProcessUid);
        /// <summary>
        /// Details for the given responsible party uids.
        /// </summary>
        List<OnDemandResponsiblePartyInfoDto> GetListOfResponsibleParties(ObjectContext objectContext, List<Guid> viewResponsibleParties);
        /// <summary>
        /// Upper limit on responsible parties.
        /// </summary>
        int GetMaxResponsibleParties();

        /// <summary>
        /// Checks if the Statement Batch Process should be kept if there is an Xml file created.
        /// </summary>
        /// <returns>True, if xml file generation is completed, if false it will remove the Statement Batch Process</returns>
        bool IsKeepBatchAfterXmlFileCreation();

        /// <summary>
        /// The PDF of a statement, read by its attachment uid.
        /// </summary>
        byte[] GetStatementPdf(ObjectContext objectContext, Guid attachmentUid);

        /// <summary>
        /// When it returns false, errorText carries the reason.
        /// </summary>
        bool IsBatchRunning(ObjectContext objectContext, Guid batchProcessUid, out string errorText);

        /// <summary>
        /// Marks the request's batch process as completed.
        /// </summary>
        void SetBatchProcessCompleted(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest);

        /// <summary>
        /// Fills the responsible party uids on the request.
        /// </summary>
        void SetResponsiblePartyUids(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest);

        /// <summary>
        /// Loads the generated statement data onto the request.
        /// </summary>
        void LoadGeneratedStatementData(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest);

        /// <summary>
        /// Reads the partner credentials.
        /// </summary>
        PartnerStatementCredentials GetPartnerCredentials(ObjectContext objectContext);

        /// <summary>
        /// Tells whether the batch process already has an error.
        /// </summary>
        bool IsBatchProcessErrorSet(ObjectContext objectContext, Guid batchProcessUid);

        /// <summary>
        /// Reads the batch process.
        /// </summary>
        BatchProcess GetBatchProcess(ObjectContext objectContext, Guid batchProcessUid);

        /// <summary>
        /// Tells whether the given HL7 partner is enabled.
        /// </summary>
        bool IsHL7PartnerEnabled(ObjectContext objectContext, Guid hl7PartnerUid);

        /// <summary>
        /// Keeps the error already set, so a later error does not replace the first one.
        /// </summary>
        void SetBatchProcessErrorIfNotSet(ObjectContext objectContext, Guid batchProcessUid, string error);
    }
}
