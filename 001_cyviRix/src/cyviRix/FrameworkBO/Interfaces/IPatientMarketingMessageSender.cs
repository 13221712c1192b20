/*
 * Per-patient step of patient marketing batch messaging. IsSendMessageNeeded weighs a patient
 * against the command DTO and the marketing send parameters. SendMessage sends within an object
 * context using the batch detail and intermediate XML documents.
 */
using AppService.Core.Models.BatchProcess;
using cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing.Commands;
using cyviRix.FrameworkBO.Util.BatchProcessing.PatientMarketing;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IPatientMarketingMessageSender
    {
        bool IsSendMessageNeeded(
            SendMessagePatient sendMessagePatient, 
            SendMessagesToSelectedPatientsCommandDto commandDto, 
            PatientMarketingSendParameters sendParameters);

        void SendMessage(ObjectContext objectContext, 
            SendMessagesToSelectedPatientsCommandDto commandDto,
            PatientMarketingBatchDetailXml detailDocumentl,
            PatientMarketingBatchIntermediateXml batchProcessIntermediateXml);
    }
}
