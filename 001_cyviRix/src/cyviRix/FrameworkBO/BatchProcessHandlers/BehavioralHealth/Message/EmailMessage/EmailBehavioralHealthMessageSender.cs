/*
 * Runs the email channel for one patient when the command carries an email formatting template.
 * IsSendMessageNeeded decides from the command's template id alone. SendMessage wraps the detail
 * document, template id, subject and the batch's email counters in a context, then hands it to the
 * sender the factory returns for "email". Because the context holds the same counter object as the
 * intermediate document, per-address results accumulate in the batch totals.
 */
using AppService.Core.Models.BatchProcess;
using cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Commands;
using cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message.EmailMessage
{
    public class EmailBehavioralHealthMessageSender : IBehavioralHealthMessageSender
    {
        private readonly IBehavioralHealthSendMessageToPatientFactory BehavioralHealthSendMessageToPatientFactory;

        public EmailBehavioralHealthMessageSender(IBehavioralHealthSendMessageToPatientFactory BehavioralHealthSendMessageToPatientFactory)
        {
            this.BehavioralHealthSendMessageToPatientFactory = BehavioralHealthSendMessageToPatientFactory;
        }

        public bool IsSendMessageNeeded(SendMessagePatient sendMessagePatient, SendMessagesToSelectedPatientsCommandDto commandDto)
        {
            // True only for a non-null id whose Uid is not Guid.Empty, so an id with an empty Uid
            // turns the channel off just as a null id does.
            var isNeeded = commandDto.EmailFormattingTemplateId != null && commandDto.EmailFormattingTemplateId.Uid != Guid.Empty;
            return isNeeded;
        }

        public void SendMessage(ObjectContext objectContext, SendMessagesToSelectedPatientsCommandDto commandDto, BehavioralHealthBatchDetailXml detailDocument, BehavioralHealthBatchIntermediateXml batchProcessIntermediateXml)
        {
            BatchProcessLogger.Current.Debug("EmailBehavioralHealthMessageSender: SendEmailMessage - begin");
            // A null or empty command subject becomes the fixed default text.
            var subject = !string.IsNullOrEmpty(commandDto.Subject) ? commandDto.Subject : "Patient Marketing Message";
            var sendMessageToPatientContext = new SendMessageToPatientContext
            {
                DetailDocument = detailDocument,
                FormattingTemplateId = commandDto.EmailFormattingTemplateId,
                ObjectContext = objectContext,
                Subject = subject,
                SendCounters = batchProcessIntermediateXml.EmailMessagesSendCounters
            };
            try
            {
                IBehavioralHealthSendMessageToPatient instance = this.BehavioralHealthSendMessageToPatientFactory.GetInstanceByMessageType("email");
                instance.SendMessage(sendMessageToPatientContext);
            }
            catch (System.Exception ex)
            {
                // Any failure adds one failure to the shared email counters, and the exception
                // is rethrown so the caller sees it.
                BehavioralHealthSendCounterData emailMessageSendCounters = batchProcessIntermediateXml.EmailMessagesSendCounters ?? new BehavioralHealthSendCounterData();
                emailMessageSendCounters.SendFailedCount++;
                batchProcessIntermediateXml.EmailMessagesSendCounters = emailMessageSendCounters;
                throw;
            }
            BatchProcessLogger.Current.Debug("EmailBehavioralHealthMessageSender: SendEmailMessage - done");
        }
    }
}
