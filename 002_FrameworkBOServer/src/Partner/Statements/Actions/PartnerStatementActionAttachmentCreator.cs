/*
 * Runs the attachment-creation step of a partner statement run. It asks the repository for the
 * statement results of the request's batch process and keeps the batch detail id of each result
 * that is selected and has no error. It then passes those ids to the batch actions service and
 * waits for it to finish. If that call fails, the message is handed to SetCreationError on the
 * request and the method returns without logging completion.
 */
using Neo.Core;
using System;
using System.Collections.Generic;
using FrameworkBO.Server.Partner.Statements.Interfaces;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.BatchProcessLogging;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;

namespace FrameworkBO.Server.Partner.Statements.Actions
{
	[InstanceType(ClassName = "PartnerStatementActionAttachmentCreator", InstanceId = "CreateAttachments")]
	public class PartnerStatementActionAttachmentCreator : IPartnerStatementAction
	{
		private readonly IPartnerStatementCreationUtil partnerStatementCreationUtil;
		private readonly IPartnerStatementRepository partnerStatementRepository;
		private readonly IStatementBatchActions statementBatchActions;

		public PartnerStatementActionAttachmentCreator(IPartnerStatementCreationUtil partnerStatementCreationUtil,
			IPartnerStatementRepository partnerStatementRepository,
			IStatementBatchActions statementBatchActions)
		{
			this.partnerStatementCreationUtil = partnerStatementCreationUtil;
			this.partnerStatementRepository = partnerStatementRepository;
			this.statementBatchActions = statementBatchActions;
		}
		
		public void PerformAction(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
		{
			BatchProcessLogger.Current.Info("Partner Statement CreateAttachments - begin");

			var batchProcessDetailUids = BuildBatchProcessDetailUids(objectContext, statementCreationRequest);
			var dbContext = partnerStatementRepository.GetDbContext();

			// Calls synchronously
			ActionResult result = this.statementBatchActions.CreateAttachmentsSync(statementCreationRequest.BatchProcessUid, batchProcessDetailUids, null);

			// The "done" line is logged only when CreateAttachmentsSync reports success, so a
			// missing "done" in the log marks a failed run.
			if (!result.IsSuccess)
			{
				partnerStatementCreationUtil.SetCreationError(statementCreationRequest, result.ResultMessage);
				return;
			}

			BatchProcessLogger.Current.Info("Partner Statement CreateAttachments - done");
		}

		private List<Guid> BuildBatchProcessDetailUids(ObjectContext objectContext,
			PartnerStatementCreationRequest statementCreationRequest)
		{
			var results = partnerStatementRepository.GetBatchProcessStatementResults(objectContext,
				statementCreationRequest.BatchProcessUid);

			var uids = new List<Guid>();
			foreach (var result in results)
			{
				// Both conditions must hold. A selected result with Error "timeout" is skipped,
				// and so is an unselected result with no error. A null Error counts as no error.
				if (result.Selected && string.IsNullOrEmpty(result.Error))
				{
					uids.Add(result.BatchProcessDetailUid);
				}
			}

			// The list can be empty when no result qualifies, and it is still passed to
			// CreateAttachmentsSync.
			return uids;
		}
	}
}
