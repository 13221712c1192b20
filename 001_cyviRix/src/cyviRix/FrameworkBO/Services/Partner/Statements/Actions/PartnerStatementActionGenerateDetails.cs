/*
 * Runs the detail-generation step of a partner statement batch. It starts generation through the
 * batch process service factory, then blocks and polls the repository until the batch stops
 * running, reports a message, or the time limit passes. A failed or timed-out wait is written back
 * to the request through SetCreationError, and success leaves the request as it was.
 */
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.BatchProcessHandlers;
using cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using Neo.Core;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Actions
{
    [InstanceType(InstanceId = "GenerateDetails", ClassName = "PartnerStatementActionGenerateDetails")]
    public class PartnerStatementActionGenerateDetails : IPartnerStatementAction
    {
        private readonly BatchProcessServiceFactory batchProcessServiceFactory;
        private readonly IPartnerStatementRepository partnerStatementRepository;
        private readonly IPartnerStatementCreationUtil partnerStatementCreationUtil;

        public PartnerStatementActionGenerateDetails(BatchProcessServiceFactory batchProcessServiceFactory,
            IPartnerStatementRepository partnerStatementRepository, 
            IPartnerStatementCreationUtil partnerStatementCreationUtil)
        {
            this.batchProcessServiceFactory = batchProcessServiceFactory;
            this.partnerStatementRepository = partnerStatementRepository;
            this.partnerStatementCreationUtil = partnerStatementCreationUtil;
        }

        public void PerformAction(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            BatchProcessLogger.Current.Info("Partner Statement Generate Details- begin");
            var prmServerContext = partnerStatementRepository.CreatePrmServerContext(objectContext);
            
            // The wait below polls the batch named by BatchProcessUid, so this step returns only
            // once that batch stops running or the wait gives up.
            batchProcessServiceFactory.GenerateDetail(prmServerContext, statementCreationRequest.BatchProcessUid);
            var actionResult  = WaitForGenerationToComplete(objectContext, statementCreationRequest.BatchProcessUid);
            // Only failures are recorded here; the wait sets IsSuccess on every exit path, so it
            // is never left at its default.
            if(actionResult.IsSuccess == false)
            {
                partnerStatementCreationUtil.SetCreationError(statementCreationRequest, actionResult.ResultMessage);
            }
            BatchProcessLogger.Current.Info("Partner Statement Generate Details - done");
        }

        /// <summary>
        /// Polls once per second, up to 900 polls. Example: running, running, then stopped with no
        /// message gives IsSuccess true after two one-second waits. A non-empty message on any poll
        /// ends the wait as a failure carrying that message, even if the batch has stopped.
        /// </summary>
        private ActionResult WaitForGenerationToComplete( ObjectContext objectContext, System.Guid batchProcessUid)
        {
            var result = new ActionResult();
            var done =false;
            var index =0;
            while (!done && index < 900) //wait at most 15 minutes
            {
                string message;
                done = !partnerStatementRepository.IsBatchRunning(objectContext, batchProcessUid, out message);
                if (!string.IsNullOrEmpty(message))
                {
                    result.IsSuccess = false;
                    result.ResultMessage = message;
                    done = true;
                }   
                
                if (!done)
                {
                    // Blocks the calling thread for one second between polls.
                    Task.Delay(1000).Wait();
                    index++;
                }
                else if (string.IsNullOrEmpty(message))
                {
                    result.IsSuccess = true;
                }
            }

            // Reached only when all 900 waits pass with the batch still running and no message;
            // the timeout text names the batch Uid.
            if (!done)
            {
                result.IsSuccess = false;
                result.ResultMessage = string.Format("Timeout waiting for BatchProcess {0} to generate details",  batchProcessUid);
            }
            return result;
        }
    }
}
