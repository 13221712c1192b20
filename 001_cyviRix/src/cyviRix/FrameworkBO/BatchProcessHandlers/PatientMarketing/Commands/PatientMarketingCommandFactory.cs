/*
 * Creates commands that pair the injected SendNotificationsToPatientCommand receiver with a
 * staging request. Every command shares that one receiver instance, so the receiver must not keep
 * state for a single request.
 */
using ApplicationServer.Interfaces;
using cyviRix.FrameworkBO.Interfaces;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing.Commands {
    public class PatientMarketingCommandFactory : IPatientMarketingCommandFactory {

        private SendNotificationsToPatientCommand receiver;

        public PatientMarketingCommandFactory(SendNotificationsToPatientCommand receiver){
            this.receiver = receiver;
        }

        public Framework.Util.ICommandWithActionResult CreateSendNotificationsToPatientCommand(BatchProcessStagingRequest batchProcessStagingRequest) {
            return new Framework.Util.CommandWithRequestDataAndResult<BatchProcessStagingRequest>(receiver, batchProcessStagingRequest);
        }
    }
}
