/*
 * Sends one patient's text message to each non-empty destination number from the arguments
 * creator, writing a history entry and a counter update per number. SendMessage builds the
 * arguments once and loops over the numbers. SendMessageToPhoneNumber gets an outcome from
 * SendTextMessageViaTextService and files it as sent or failed in the detail document. The
 * counters and detail document come from the context, so results go straight into the caller's
 * batch documents.
 */
using System;
using System.Linq;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message.TextMessage
{
    public class BehavioralHealthSendTextMessageToPatient : IBehavioralHealthSendMessageToPatient
    {
        private readonly ISendTextMessageArgumentsCreator sendTextMessageArgumentsCreator;

        public BehavioralHealthSendTextMessageToPatient(ISendTextMessageArgumentsCreator sendTextMessageArgumentsCreator)
        {
            this.sendTextMessageArgumentsCreator = sendTextMessageArgumentsCreator;
            // This is the key the factory matches on, and TextBehavioralHealthMessageSender
            // requests "text".
            MessageType = "text";
        }

        public string MessageType { get; set; }

        public void SendMessage(SendMessageToPatientContext sendMessageToPatientContext)
        {
            var sendArguments = sendTextMessageArgumentsCreator.Create(sendMessageToPatientContext);
            // The creator adds only non-empty numbers, so this filter normally passes all of them,
            // and a skipped entry would change no counter.
            foreach (var toPhoneNumber in sendArguments.DestinationPhoneNumbers
                .Where(toPhoneNumber => !string.IsNullOrEmpty(toPhoneNumber)))
            {
                BatchProcessLogger.Current.Debug("BehavioralHealthSendTextMessageToPatient: Sending Text Messages for " + sendArguments.FullName + " to " + toPhoneNumber);
                if (SendMessageToPhoneNumber(sendMessageToPatientContext, sendArguments, toPhoneNumber))
                {
                    sendMessageToPatientContext.SendCounters.SendSuccessCount++;
                }
                else
                {
                    sendMessageToPatientContext.SendCounters.SendFailedCount++;
                }
            }
        }

        /// <summary>
        /// Returns true when the number counts as sent. Success goes to the text history with
        /// status "text sent" and anything else to the failed history with "text not sent", both
        /// keeping IsTextMessageSendingEnabled.
        /// </summary>
        private bool SendMessageToPhoneNumber(SendMessageToPatientContext sendMessageToPatientContext, TextMessageSendArguments sendArguments, string toPhoneNumber)
        {
            bool messageSent = false;
            string fromPhoneNumber = "";
            if (SendTextMessageViaTextService(sendArguments: sendArguments,
                                              toPhoneNumber: toPhoneNumber,
                                              fromPhoneNumber: fromPhoneNumber))
            {
                messageSent = true;
                var sendHistory = new SendHistoryData
                {
                    SendTime = DateTime.Now,
                    FormattingTemplateId = sendMessageToPatientContext.FormattingTemplateId,
                    DestinationType = "text",
                    SentAsText = true,
                    PhoneNumber = toPhoneNumber,
                    Status = "text sent",
                    IsSendingEnabled = sendArguments.IsTextMessageSendingEnabled
                };
                sendMessageToPatientContext.DetailDocument.AddSendTextMessageHistory(sendHistory);
            }
            else
            {
                var sendHistory = new SendHistoryData
                {
                    SendTime = DateTime.Now,
                    FormattingTemplateId = sendMessageToPatientContext.FormattingTemplateId,
                    DestinationType = "text",
                    SentAsText = false,
                    PhoneNumber = toPhoneNumber,
                    Status = "text not sent",
                    IsSendingEnabled = sendArguments.IsTextMessageSendingEnabled
                };
                sendMessageToPatientContext.DetailDocument.AddSendFailedHistory(sendHistory);
            }
            return messageSent;
        }

        private bool SendTextMessageViaTextService(TextMessageSendArguments sendArguments, string toPhoneNumber, string fromPhoneNumber)
        {
            if (sendArguments.IsTextMessageSendingEnabled)
            {
                throw new global::System.NotImplementedException("Patient Marketing: SendTextMessageViaTextService");
            }
            // With sending disabled, this test-only flag makes every number count as failed.
            // Without it, each number is logged and counts as sent, so a batch with sending off
            // and three allowed numbers adds three to SendSuccessCount.
            if (sendArguments.ReturnTextMessageSendFailTestingOnly)
            {
                return false;
            }
            BatchProcessLogger.Current.Info("Patient Marketing: text message sending not enabled for test customers FROM " + fromPhoneNumber + " TO: " + toPhoneNumber);
            return true;
        }
    }
}
