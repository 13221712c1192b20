/*
 * Portal channel of the message sender interface, where the need to send depends only on the
 * command's portal formatting template id.
 */
using AppService.Core.Models.BatchProcess;
using cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Commands;
using cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message.PortalMessage
{
    public class PortalBehavioralHealthMessageSender : IBehavioralHealthMessageSender
    {
        private readonly IBehavioralHealthSendMessageToPatientFactory BehavioralHealthSendMessageToPatientFactory;

        public PortalBehavioralHealthMessageSender(IBehavioralHealthSendMessageToPatientFactory BehavioralHealthSendMessageToPatientFactory)
        {
            this.BehavioralHealthSendMessageToPatientFactory = BehavioralHealthSendMessageToPatientFactory;
        }

        public bool IsSendMessageNeeded(SendMessagePatient sendMessagePatient, SendMessagesToSelectedPatientsCommandDto commandDto)
        {
            // True only for a non-null id with a Uid other than Guid.Empty. For example, a command
            // with no portal template, or with a template id whose Uid is empty, yields false.
            var isNeeded = commandDto.PortalFormattingTemplateId != null && commandDto.PortalFormattingTemplateId.Uid != Guid.Empty;
            return isNeeded;
        }

        public void SendMessage(ObjectContext objectContext, SendMessagesToSelectedPatientsCommandDto commandDto, BehavioralHealthBatchDetailXml detailDocument, BehavioralHealthBatchIntermediateXml batchProcessIntermediateXml)
        {
            try
            {
            }
            catch (Exception ex)
            {
                batchProcessIntermediateXml.PortalMessageSendCounters.SendFailedCount++;
                throw;
            }
        }
    }
}
