/*
 * Turns a send-messages command into a staging request for batch processing. The selected patients
 * are reduced to their batch process detail uids and staged under the action "send notifications".
 * The batch processing service used for this comes from a composition root built and initialized
 * for each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Framework.Interfaces;
using FrameworkBO.Server.BatchProcessing.PatientMarketing;
using cyviRix.Framework.Util;
using System.Threading.Tasks;
using Neo.Core;

namespace FrameworkBO.Server.BatchProcessing.PatientMarketing
{
    public class PatientMarketingCommandController : IPatientMarketingCommandController
    {
        public async Task<ActionResult> SendMessageToSelectedPatients(
            IDBContext dbContext,
            cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing.Commands.SendMessagesToSelectedPatientsCommandDto commandDto,
            string serverUri)
        {
            // Returns success whenever staging finishes without throwing, and any exception from
            // staging reaches the caller.
            await SendNotificationsImpl(dbContext, commandDto.BatchProcessUid, commandDto.SendMessagePatients.Select(i => i.BatchProcessDetailUid).ToList(), serverUri);
            return new ActionResult { IsSuccess = true };
        }

        private async Task SendNotificationsImpl(
            IDBContext dbContext,
            Guid batchProcessUid,
            List<Guid> batchProcessDetailUids,
            string serverUri)
        {
            IBatchProcessingService batchProcessingService;
            // The composition root is disposed only after the awaited Task.Run finishes, because
            // the await sits inside the using block.
            using ( var compositionRoot = new AppServerCompositionRoot())
            {
                compositionRoot.Initialize(dbContext);
                batchProcessingService = compositionRoot.GetService<IBatchProcessingService>();

                await Task.Run(() =>
                {
                    batchProcessingService.StageBatchProcess(
                        dbContext,
                        batchProcessUid,
                        "send notifications",
                        batchProcessDetailUids,
                        serverUri);
                });
            }
        }
    }
}
