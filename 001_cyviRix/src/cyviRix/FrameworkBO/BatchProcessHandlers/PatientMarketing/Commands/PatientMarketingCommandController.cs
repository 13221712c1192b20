/*
 * Turns a command to message selected patients into a staging run. It collects the detail uids
 * from the DTO and has the batch process factory stage them with the action "send notifications"
 * on a thread-pool thread.
 */
using AppService.Core.Models.BatchProcess;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.BatchProcessHandlers;
using cyviRix.FrameworkBO.Interfaces;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing.Commands {
    public class PatientMarketingCommandController : IPatientMarketingCommandController {

        /// <summary>
        /// Returns IsSuccess true whenever staging finishes. An exception from staging comes out of
        /// the awaited task rather than as a failed result.
        /// </summary>
        public async Task<ActionResult> SendMessageToSelectedPatients(IDBContext dbContext, SendMessagesToSelectedPatientsCommandDto commandDto, string serverUri) {
                await SendNotificationsImpl(dbContext, commandDto.BatchProcessUid,
                    commandDto.SendMessagePatients.Select(i=>i.BatchProcessDetailUid).ToList(), serverUri);
                return new ActionResult() {
                    IsSuccess = true
                };
        }

        private async Task SendNotificationsImpl(IDBContext dbContext, Guid batchProcessUid, List<Guid> batchProcessDetailUids, string serverUri) {
            var factory = new BatchProcessServiceFactory();
            // Task.Run moves the synchronous staging call off the caller's thread.
            await Task.Run(() =>{
                factory.StageBatchProcess(dbContext, batchProcessUid, "send notifications", batchProcessDetailUids, serverUri);
            });
        }
    }

}
