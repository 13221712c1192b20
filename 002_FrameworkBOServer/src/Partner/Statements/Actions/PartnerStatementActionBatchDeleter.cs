/*
 * Deletes a statement run's batch process after creation, unless something says to keep it. The
 * batch is kept when the request has no batch id, when the repository's keep-batch-after-XML-file
 * setting is on, when the batch process cannot be found, or when it recorded an error. Otherwise
 * the batch processing service deletes it, using the PRM server context and the local machine
 * name.
 */
using Neo.Core;
using System;
using FrameworkBO.Server.Partner.Statements.Interfaces;
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.BatchProcessLogging;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;

namespace FrameworkBO.Server.Partner.Statements.Actions
{
	[InstanceType(ClassName = "PartnerStatementActionBatchDeleter", InstanceId = "BatchDeleter")]
	public class PartnerStatementActionBatchDeleter : IPartnerStatementAction
	{
		private readonly IPartnerStatementRepository partnerStatementRepository;
		private readonly IBatchProcessingService batchProcessingService;

		public PartnerStatementActionBatchDeleter(IPartnerStatementRepository partnerStatementRepository,
			IBatchProcessingService batchProcessingService)
		{
			this.partnerStatementRepository = partnerStatementRepository;
			this.batchProcessingService = batchProcessingService;
		}

		public void PerformAction(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
		{
			BatchProcessLogger.Current.Info("Partner Statement Batch Deleter - begin");

			// The empty-id check comes first, so DeleteRequired and its repository lookups never
			// run for Guid.Empty.
			if (statementCreationRequest.BatchProcessUid == Guid.Empty
				|| (DeleteRequired(objectContext, statementCreationRequest.BatchProcessUid) == false))
			{
				BatchProcessLogger.Current.Info("Partner Statement Batch Deleter - delete not required");
				return;
			}

			var prmServerContext = partnerStatementRepository.GetPrmServerContext();

			batchProcessingService.DeleteBatchProcess(prmServerContext, statementCreationRequest.BatchProcessUid,
				Guid.Empty, Environment.MachineName);

			BatchProcessLogger.Current.Info("Partner Statement Batch Deleter - done");
		}

		private bool DeleteRequired(ObjectContext objectContext, Guid batchProcessUid)
		{
			// The keep setting is checked before loading the batch, so no lookup is done when
			// deletion is switched off.
			if (partnerStatementRepository.IsKeepBatchAfterXmlFileCreation()) return false;

			var batchProcess = partnerStatementRepository.GetBatchProcess(objectContext, batchProcessUid);

			// A batch that cannot be found is left alone rather than treated as an error.
			if (batchProcess == null) return false;

			//  Delete the batch if no errors were recorded.
			return string.IsNullOrEmpty(batchProcess.Error);
		}
	}
}
