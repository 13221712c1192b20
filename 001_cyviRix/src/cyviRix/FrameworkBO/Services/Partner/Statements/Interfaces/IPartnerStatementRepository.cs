using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch;
using cyviRix.Framework.Interfaces;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces
{
	/// <summary>
	/// Data access for statement batch processing.
	/// </summary>
	public interface IPartnerStatementRepository
	{
		/// <summary>
		/// Create batch process with job parameters
		/// </summary>
		Tuple<System.Guid, String> CreateBatchProcess(ObjectContext objectContext, String batchParameters, String batchNamePrefix, Boolean disableParametersReset = false, Boolean archiveOnCreation = false, Boolean disableAutoStartDetail = false);


		/// <summary>
		/// Create DB Context
		/// </summary>
		IDBContext CreateDbContext(ObjectContext objectContext);

		/// <summary>
		/// Create pm Server Context
		/// </summary>
		PRMServerContext CreatePrmServerContext(ObjectContext objectContext);

		/// <summary>
		/// Gets the StatementCreateResult from a statment BatchProcess
		/// </summary>
		List<PartnerStatementCreateResult> GetBatchProcessStatementResults(ObjectContext objectContext, Guid batchProcessUid);


		/// <summary>
		/// Gets a list of StatementBatchDetail uids that have statements that have financialCenter attached
		/// </summary>
		List<Guid> GetListOfStatementBatchDetailWithStatements(ObjectContext objectContext, Guid batchProcessUid);

		/// <summary>
		/// Gets a list of person  from a list of responsible party
		/// </summary>
		List<OnDemandResponsiblePartyInfoDto> GetListOfResponsibleParties(ObjectContext objectContext, List<Guid> viewResponsibleParties);

		/// <summary>
		/// This value limits the amount of responsible parties that can be added to the job
		/// </summary>
		Int32 GetMaxResponsibleParties();


		/// <summary>
		/// Checks the state of the FMSKeepBatchAfterXmlFileCreation
		/// </summary>
		bool IsKeepBatchAfterXmlFileCreation();




		/// <summary>
		/// Gets the statement response
		/// </summary>
		Byte[] GetStatementPdf(ObjectContext objectContext, Guid attachmentUid);






		/// <summary>
		/// Reports whether the batch is still running; errorText holds any error text found.
		/// </summary>
		bool IsBatchRunning(ObjectContext objectContext, Guid batchProcessUid, out  string errorText);




		/// <summary>
		/// Marks the batch process as completed for the request.
		/// </summary>
		void SetBatchProcessCompleted(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest);

		/// <summary>
		/// Fills in the request's responsible party uids, which must be done before statements can
		/// be selected.
		/// </summary>
		void SetResponsiblePartyUids(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest);
		/// <summary>
		/// Loads the statement data that was produced for the request's batch.
		/// </summary>
		void LoadGeneratedStatementData(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest);


		/// <summary>
		/// Returns the configured partner credentials.
		/// </summary>
		PartnerStatementCredentials GetPartnerCredentials(ObjectContext objectContext);

		/// <summary>
		/// Reports whether an error is already recorded on the batch process.
		/// </summary>
		bool IsBatchProcessErrorSet(ObjectContext objectContext, Guid batchProcessUid);

		/// <summary>
		/// Loads the batch process record by uid.
		/// </summary>
		BatchProcess GetBatchProcess(ObjectContext objectContext, Guid batchProcessUid);

		/// <summary>
		/// Reports whether the given HL7 partner is enabled.
		/// </summary>
		bool IsHL7PartnerEnabled(ObjectContext objectContext, Guid hl7PartnerUid);

		/// <summary>
		/// Sets only if it has not already been set
		/// </summary>
		void SetBatchProcessErrorIfNotSet(ObjectContext objectContext, Guid batchProcessUid, string error);
	}
}
