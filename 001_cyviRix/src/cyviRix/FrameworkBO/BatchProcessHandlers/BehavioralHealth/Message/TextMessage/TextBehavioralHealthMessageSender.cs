/*
 * Runs the text channel for one patient when the command carries a text formatting template.
 * SendMessage builds a context from the detail document, the text template id and the batch's text
 * counters, then passes it to the "text" sender from the factory. Any exception, including one
 * from building the context or from the factory, adds one failure to the batch text counters and
 * is rethrown.
 */
using cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Commands;
using cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message.TextMessage;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using Neo.Core;
using cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth;
using System;
using cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message;
using AppService.Core.Models.BatchProcess;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message.TextMessage
{
    public class TextBehavioralHealthMessageSender : IBehavioralHealthMessageSender
    {
        private readonly IBehavioralHealthSendMessageToPatientFactory BehavioralHealthSendMessageToPatientFactory;

        public TextBehavioralHealthMessageSender(IBehavioralHealthSendMessageToPatientFactory BehavioralHealthSendMessageToPatientFactory)
        {
            this.BehavioralHealthSendMessageToPatientFactory = BehavioralHealthSendMessageToPatientFactory;
        }

        public bool IsSendMessageNeeded(SendMessagePatient sendMessagePatient, SendMessagesToSelectedPatientsCommandDto commandDto)
        {
            // True only when the text template id is non-null and its Uid is not Guid.Empty.
            var isNeeded = commandDto.TextFormattingTemplateId != null && commandDto.TextFormattingTemplateId.Uid != Guid.Empty;
            return isNeeded;
        }

        public void SendMessage(ObjectContext objectContext, SendMessagesToSelectedPatientsCommandDto commandDto, BehavioralHealthBatchDetailXml detailDocument, BehavioralHealthBatchIntermediateXml batchProcessIntermediateXml)
        {
            BatchProcessLogger.Current.Debug("TextBehavioralHealthMessageSender: SendTextMessage - begin");
            try
            {
                // No subject is set, and nothing on the text path reads one.
                var sendMessageToPatientContext = new SendMessageToPatientContext
                {
                    DetailDocument = detailDocument,
                    FormattingTemplateId = commandDto.TextFormattingTemplateId,
                    ObjectContext = objectContext,
                    SendCounters = batchProcessIntermediateXml.TextMessageSendCounters
                };
                IBehavioralHealthSendMessageToPatient instance = this.BehavioralHealthSendMessageToPatientFactory.GetInstanceByMessageType("text");
                instance.SendMessage(sendMessageToPatientContext);
                // Logged only when the send completed without an exception.
                BatchProcessLogger.Current.Debug("TextBehavioralHealthMessageSender: SendTextMessage - done");
            }
            catch (Exception ex)
            {
                // On any exception one failure is added to the shared counters before the
                // exception is rethrown.
                BehavioralHealthSendCounterData textMessageSendCounters = batchProcessIntermediateXml.TextMessageSendCounters ?? new BehavioralHealthSendCounterData();
                textMessageSendCounters.SendFailedCount++;
                // Assigning back matters only when a new counter object was just made; otherwise
                // it stores the same object again.
                batchProcessIntermediateXml.TextMessageSendCounters = textMessageSendCounters;
                throw;
            }
        }
    }
}
