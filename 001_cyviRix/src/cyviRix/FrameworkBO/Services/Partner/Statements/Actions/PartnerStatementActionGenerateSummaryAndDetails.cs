/*
 * Runs the summary-and-details step of a partner statement batch. It asks the batch process
 * service factory to generate the summary for the request's BatchProcessUid, then waits in a
 * polling loop until the repository reports that the batch is no longer running. Errors from the
 * wait, including a timeout after about fifteen minutes, are stored on the request with
 * SetCreationError.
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
    [InstanceType(InstanceId = "GenerateSummaryAndDetails", ClassName = "PartnerStatementActionGenerateSummaryAndDetails")]
    public class PartnerStatementActionGenerateSummaryAndDetails : IPartnerStatementAction
    {
        private readonly BatchProcessServiceFactory batchProcessServiceFactory;
        private readonly IPartnerStatementRepository partnerStatementRepository;
        private readonly IPartnerStatementCreationUtil partnerStatementCreationUtil;

        public PartnerStatementActionGenerateSummaryAndDetails(BatchProcessServiceFactory batchProcessServiceFactory,
            IPartnerStatementRepository partnerStatementRepository,
            IPartnerStatementCreationUtil partnerStatementCreationUtil)
        {
            this.batchProcessServiceFactory = batchProcessServiceFactory;
            this.partnerStatementRepository = partnerStatementRepository;
            this.partnerStatementCreationUtil = partnerStatementCreationUtil;
        }

        public void PerformAction(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            BatchProcessLogger.Current.Info("Partner Statement Generate Summary and Details - begin");
            var prmServerContext = partnerStatementRepository.CreatePrmServerContext(objectContext);
            
            // The start call returns nothing, so completion and failure are learned only from the
            // polling that follows.
            batchProcessServiceFactory.GenerateSummary(prmServerContext, statementCreationRequest.BatchProcessUid,System.Guid.Empty); 
            var actionResult  = WaitForGenerationToComplete(objectContext, statementCreationRequest.BatchProcessUid);
            // A successful wait changes nothing on the request, and only a failure message is
            // written.
            if (actionResult.IsSuccess == false)
            {
                partnerStatementCreationUtil.SetCreationError(statementCreationRequest, actionResult.ResultMessage);
            }
            BatchProcessLogger.Current.Info("Partner Statement Generate Summary and Details - done");
        }

        private ActionResult WaitForGenerationToComplete(ObjectContext objectContext, System.Guid batchProcessUid)
        {
            var result = new ActionResult();
            var done = false;
            var index = 0;
            // The 900 one-second waits bound the loop and give the 15-minute limit; each
            // repository call adds its own time on top.
            while (!done && index < 900) //wait at most 15 minutes
            {
                string message;
                // done becomes true once the batch is not running, but a non-empty message then
                // ends the loop as a failure whatever the running state.
                done = !partnerStatementRepository.IsBatchRunning(objectContext, batchProcessUid, out message);
                if (!string.IsNullOrEmpty(message))
                {
                    result.IsSuccess = false;
                    result.ResultMessage = message;
                    done = true;
                }
                
                if (!done)
                {
                    Task.Delay(1000).Wait();
                    index++;
                }
                else if (string.IsNullOrEmpty(message))
                {
                    // Success is declared only when the batch has stopped and no message came
                    // back.
                    result.IsSuccess = true;
                }
            }

            // Timeout path: after the 900th wait no further check is made, and the result carries
            // a timeout message naming the batch Uid.
            if (!done)
            {
                result.IsSuccess = false;
                result.ResultMessage = string.Format("Timeout waiting for BatchProcess {0} to generate summary and details", batchProcessUid);
            }
            return result;
        }
    }
}
