/*
 * Runs the attachment step of a ClearGage statement run. It reads the statement results of the
 * batch process named in the DTO and keeps the details that are selected and error-free. It then
 * asks the statement batch actions to create their attachments synchronously. A failed result is
 * written onto the DTO as its creation error, which the completion step sees through IsSuccess.
 * The DTO must already hold a BatchProcessUid.
 */
using System;
using System.Collections.Generic;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;
using Neo.Core;
using FrameworkBO.BatchProcessHandlers;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.Statements
{
    [InstanceType(ClassName = nameof(ClearGageStatementAttachmentCreator),
        InstanceId = nameof(ClearGageStatementActions.CreateAttachments))]
    public class ClearGageStatementAttachmentCreator : IClearGageStatementAction
    {
        private readonly IClearGageStatementCreationUtil clearGageStatementCreationUtil;
        private readonly IClearGageStatementRepository clearGageStatementRepository;
        private readonly IStatementBatchActions statementBatchActions;

        public ClearGageStatementAttachmentCreator(IClearGageStatementCreationUtil clearGageStatementCreationUtil, 
        	IClearGageStatementRepository clearGageStatementRepository,
            IStatementBatchActions statementBatchActions)
        {
            this.clearGageStatementCreationUtil = clearGageStatementCreationUtil;
            this.clearGageStatementRepository = clearGageStatementRepository;
            this.statementBatchActions = statementBatchActions;
        }

        public void PerformAction(ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto)
        {
            BatchProcessLogger.Current.Info("ClearGage Statement CreateAttachments - begin");

            List<Guid> selectableBatchProcessDetailUids = BuildBatchProcessDetailUids(objectContext, statementCreationDto);

	        ActionResult result = statementBatchActions.CreateAttachmentsSync(statementCreationDto.BatchProcessUid, selectableBatchProcessDetailUids, null);
	        // On failure the method returns before the done log entry, so a missing done line in
	        // the batch log marks a failed step; success leaves IsSuccess as it was.
	        if (!result.IsSuccess)
	        {
		        clearGageStatementCreationUtil.SetCreationError(statementCreationDto, result.ResultMessage);
		        return;
	        }
			
	        BatchProcessLogger.Current.Info("ClearGage Statement CreateAttachments - done");
        }
        
        private List<Guid> BuildBatchProcessDetailUids(ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto)
        {
            List<BatchProcessStatementResultDto> batchProcessStatementResults =
                clearGageStatementRepository.GetBatchProcessStatementResults(objectContext, statementCreationDto.BatchProcessUid);

            var batchProcessDetailUids = new List<Guid>();

            foreach (BatchProcessStatementResultDto statementResultDto in batchProcessStatementResults)
            {
                // A result counts only when it is selected and its Error is null or empty; for
                // example, three results where one is unselected and one has an error give a
                // single uid.
                if (statementResultDto.Selected && string.IsNullOrEmpty(statementResultDto.Error))
                {
                    batchProcessDetailUids.Add(statementResultDto.BatchProcessDetailUid);
                }
            }

            return batchProcessDetailUids;
        }
    }
}
