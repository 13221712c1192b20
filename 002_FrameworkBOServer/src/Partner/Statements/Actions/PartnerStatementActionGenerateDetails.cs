/*
 * Starts detail generation for the request's batch process and blocks until it finishes, fails or
 * times out. PerformAction gets a server context from the repository, calls GenerateDetail and
 * then polls through WaitForGenerationToComplete. A failed or timed-out wait is recorded on the
 * request with SetCreationError. A successful wait leaves the request unchanged.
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
    [InstanceTypeAttribute(ClassName = "PartnerStatementActionGenerateDetails", InstanceId = "GenerateDetails")]
    public class PartnerStatementActionGenerateDetails : IPartnerStatementAction
    {
        private readonly IBatchProcessingService batchProcessingService;
        private readonly IPartnerStatementRepository partnerStatementRepository;
        private readonly IPartnerStatementCreationUtil partnerStatementCreationUtil;

        public PartnerStatementActionGenerateDetails(IBatchProcessingService batchProcessingService, IPartnerStatementRepository partnerStatementRepository, IPartnerStatementCreationUtil partnerStatementCreationUtil)
        {
            this.batchProcessingService = batchProcessingService;
            this.partnerStatementRepository = partnerStatementRepository;
            this.partnerStatementCreationUtil = partnerStatementCreationUtil;
        }

        public void PerformAction(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            BatchProcessLogger.Current.Info($"Partner Statement Generate Details- begin");

            /* Initiate the Async process that Generates all Details for this BatchProcess */
            var serverContext = partnerStatementRepository.GetPrmServerContext();
            // Completion is detected only by polling the repository afterwards, using the
            // BatchProcessUid already on the request.
            batchProcessingService.GenerateDetail(serverContext, statementCreationRequest.BatchProcessUid);

            /* Wait for the process to complete - within 15 minutes hopefully*/
            var result = WaitForGenerationToComplete(objectContext, statementCreationRequest.BatchProcessUid);

            if (!result.IsSuccess)
            {
                partnerStatementCreationUtil.SetCreationError(statementCreationRequest, result.ResultMessage);
            }

            BatchProcessLogger.Current.Info($"Partner Statement Generate Details - done");
        }

        /// <summary>
        /// Polls IsBatchRunning at most 900 times with a one-second delay between polls, so the cap
        /// is about 900 s plus the time the checks take. A batch no longer running with no error
        /// gives IsSuccess true. Any error message gives IsSuccess false with that message. Still
        /// running after 900 polls gives the timeout message.
        /// </summary>
        private ActionResult WaitForGenerationToComplete(ObjectContext objectContext, Guid batchProcessUid)
        {
            var result = new ActionResult();

            var done = false;
            var count = 0;
            while (!done && count < 900)
            {
                done = !partnerStatementRepository.IsBatchRunning(objectContext, batchProcessUid, out var batchProcessErrorMessage);
                // An error message ends the wait even while the batch still reports running.
                if (!string.IsNullOrEmpty(batchProcessErrorMessage))
                {
                    result.IsSuccess     = false;
                    result.ResultMessage = batchProcessErrorMessage;
                    done                 = true;
                }
                if (!done)
                {
                    // Task.Delay(1000).Wait() blocks the calling thread for each second of
                    // waiting.
                    Task.Delay(1000).Wait();
                    count++;
                }
                else if (string.IsNullOrEmpty(batchProcessErrorMessage))
                {
                    result.IsSuccess = true;
                }
            }
            
            // Reached only when count hit 900 while the batch was still running and reported no
            // error.
            if (!done)
            {
                result.IsSuccess     = false;
                result.ResultMessage = $"Timeout waiting for BatchProcess {batchProcessUid} to generate details";
            }
            
            return result;
        }
    }
}
