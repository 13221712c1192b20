/*
 * Runs the generate step of a ClearGage statement run. It starts summary generation for the DTO's
 * batch process through the batch process service factory. It then blocks, polling the repository
 * once per second until the batch stops running, an error is reported, or the poll limit is
 * reached. Any failure becomes the DTO's creation error; success leaves the DTO unchanged.
 */
using System;
using System.Threading.Tasks;
using FrameworkBO.BatchProcessHandlers;
using BatchProcessServiceFactory = cyviRix.FrameworkBO.BatchProcessHandlers.BatchProcessServiceFactory;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;
using Neo.Core;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.Statements
{
    [InstanceType(ClassName = nameof(ClearGageStatementGenerator), InstanceId = nameof(ClearGageStatementActions.Generate))]
    public class ClearGageStatementGenerator : IClearGageStatementAction
    {
        private readonly BatchProcessServiceFactory batchProcessServiceFactory;
        private readonly IClearGageStatementRepository clearGageStatementRepository;
        private readonly IClearGageStatementCreationUtil clearGageStatementCreationUtil;

        public ClearGageStatementGenerator(BatchProcessServiceFactory batchProcessServiceFactory, 
            IClearGageStatementRepository clearGageStatementRepository,
            IClearGageStatementCreationUtil clearGageStatementCreationUtil)
        {
            this.batchProcessServiceFactory = batchProcessServiceFactory;
            this.clearGageStatementRepository = clearGageStatementRepository;
            this.clearGageStatementCreationUtil = clearGageStatementCreationUtil;
        }

        public void PerformAction(ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto)
        {
            BatchProcessLogger.Current.Info("ClearGage Statement Generate - begin");

            // The service factory needs a server context, which the repository derives from the
            // object context.
            var context = clearGageStatementRepository.CreatePrmServerContext(objectContext);
            batchProcessServiceFactory.GenerateSummary(context, statementCreationDto.BatchProcessUid, Guid.Empty);
            // Because of this wait, the step returns only after the batch has stopped running,
            // failed, or timed out.
            ActionResult result = WaitForGenerationToComplete(objectContext, statementCreationDto.BatchProcessUid);
            if (!result.IsSuccess)
            {
                clearGageStatementCreationUtil.SetCreationError(statementCreationDto, result.ResultMessage);
            }
            
            BatchProcessLogger.Current.Info("ClearGage Statement Generate - done");
        }
        
        private ActionResult WaitForGenerationToComplete(ObjectContext objectContext, Guid batchProcessUid)
        {
            var actionResult = new ActionResult();
            
            bool done = false;
            int loopCount = 0;
            // The loop allows at most 300 polls with a one-second delay between them, so the wait
            // gives up after roughly five minutes plus the time the checks themselves take.
            while (!done && loopCount < 300)
            {
                // An error message from the repository ends the wait at once with a failed result,
                // even if the batch still reports it is running.
                done = !clearGageStatementRepository.IsBatchRunning(objectContext, batchProcessUid, out string errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    actionResult.IsSuccess = false;
                    actionResult.ResultMessage = errorMessage;
                    done = true;
                    return actionResult;
                }
                    
                if (!done)
                {
                    // Task.Delay(1000).Wait() blocks the calling thread for one second between
                    // polls.
                    Task.Delay(1000).Wait();
                    loopCount++;
                }
                else
                {
                    actionResult.IsSuccess = true;
                }
            }

            // Reaching here with done still false means all 300 polls saw the batch running, which
            // is reported as a timeout naming the batch uid.
            if (!done)
            {
                actionResult.IsSuccess = false;
                actionResult.ResultMessage = $"Timeout waiting for BatchProcess {batchProcessUid} to generate";
            }

            return actionResult;
        }
    }
}
