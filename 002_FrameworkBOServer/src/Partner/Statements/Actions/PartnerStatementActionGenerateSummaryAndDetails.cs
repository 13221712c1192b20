/*
 * Starts summary and detail generation for the request's batch process and blocks until it
 * finishes, fails or times out. PerformAction gets a server context from the repository and calls
 * GenerateSummary. It then polls through WaitForGenerationToComplete. A failed or timed-out wait
 * is recorded on the request with SetCreationError, while a successful wait leaves the request
 * unchanged.
 */
using System;
using System.Threading.Tasks;
using FrameworkBO.Server.Partner.Statements.Interfaces;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.BatchProcessLogging;
using Neo.Core;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;

namespace FrameworkBO.Server.Partner.Statements.Actions
{
    [InstanceTypeAttribute(ClassName = "PartnerStatementActionGenerateSummaryAndDetails", InstanceId = "GenerateSummaryAndDetails")]
    public class PartnerStatementActionGenerateSummaryAndDetails : IPartnerStatementAction
    {
        private readonly IBatchProcessingService batchProcessingService;
        private readonly IPartnerStatementRepository partnerStatementRepository;
        private readonly IPartnerStatementCreationUtil partnerStatementCreationUtil;

        public PartnerStatementActionGenerateSummaryAndDetails(IBatchProcessingService batchProcessingService, IPartnerStatementRepository partnerStatementRepository, IPartnerStatementCreationUtil partnerStatementCreationUtil)
        {
            this.batchProcessingService = batchProcessingService;
            this.partnerStatementRepository = partnerStatementRepository;
            this.partnerStatementCreationUtil = partnerStatementCreationUtil;
        }

        public void PerformAction(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            BatchProcessLogger.Current.Info($"Partner Statement Generate Summary and Details - begin");

            /* Initiate the Async process that Generates all Details and Summaries for this BatchProcess */
            var serverContext = partnerStatementRepository.GetPrmServerContext();
            // Guid.Empty is passed as the third argument; completion is detected only by the
            // polling below.
            batchProcessingService.GenerateSummary(serverContext, statementCreationRequest.BatchProcessUid, System.Guid.Empty);

            /* Wait for the process to complete - within 15 minutes hopefully*/
            var result = WaitForGenerationToComplete(objectContext, statementCreationRequest.BatchProcessUid);
            
            if (!result.IsSuccess)
            {
                partnerStatementCreationUtil.SetCreationError(statementCreationRequest, result.ResultMessage);
            }

            BatchProcessLogger.Current.Info($"Partner Statement Generate Summary and Details - done");
        }

        /// <summary>
        /// Polls IsBatchRunning at most 900 times with a blocking one-second delay, about 900 s in
        /// total plus check time. A finished batch with no error gives success, and any error
        /// message gives failure with that message. Still running after the last poll gives the
        /// timeout message.
        /// </summary>
        private ActionResult WaitForGenerationToComplete(ObjectContext objectContext, Guid batchProcessUid)
        {
            var result = new ActionResult();

            var done = false;
            var count = 0;
            while (!done && count < 900)
            {
                done = !partnerStatementRepository.IsBatchRunning(objectContext, batchProcessUid, out var batchProcessErrorMessage);
                // An error message ends the wait even if the batch still reports running.
                if (!string.IsNullOrEmpty(batchProcessErrorMessage))
                {
                    result.IsSuccess     = false;
                    result.ResultMessage = batchProcessErrorMessage;
                    done                 = true;
                }

                if (!done)
                {
                    // Task.Delay(1000).Wait() blocks the calling thread rather than yielding it.
                    Task.Delay(1000).Wait();
                    count++;
                }
                else if (string.IsNullOrEmpty(batchProcessErrorMessage))
                {
                    result.IsSuccess = true;
                }
            }
            
            // Only true when all 900 polls saw the batch running with no error.
            if (!done)
            {
                result.IsSuccess     = false;
                result.ResultMessage = $"Timeout waiting for BatchProcess {batchProcessUid} to generate summary and details";
            }

            return result;
        }
    }
}
