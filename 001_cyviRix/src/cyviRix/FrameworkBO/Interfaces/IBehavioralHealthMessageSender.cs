/*
 * Per-patient step of behavioral health batch messaging. IsSendMessageNeeded judges from the
 * patient and the command DTO whether a message is needed. SendMessage sends within an object
 * context using the batch detail and intermediate XML documents.
 */
using Neo.Core;
using AppService.Core.Models.BatchProcess;
using cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Commands;
using cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IBehavioralHealthMessageSender
    {
        bool IsSendMessageNeeded(SendMessagePatient sendMessagePatient, SendMessagesToSelectedPatientsCommandDto commandDto);
        void SendMessage(ObjectContext objectContext, SendMessagesToSelectedPatientsCommandDto commandDto,
            BehavioralHealthBatchDetailXml detailDocument, BehavioralHealthBatchIntermediateXml batchProcessIntermediateXml);
    }
}
