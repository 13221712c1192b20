/*
 * Sends one patient's email to each non-empty address the arguments creator returns, and records
 * every attempt in the detail document and in the shared counters. SendMessage builds the
 * arguments once, then calls SendMessageToEmailAddress for each address. That method asks
 * SendEmailMessageViaEmailService for an outcome and writes a sent or failed history entry. The
 * counters and detail document come from the context, so the results land in the batch documents
 * the caller passed in. When email sending is disabled, the service is not called and the attempt
 * counts as sent, unless the test-only fail flag turns it into a failure.
 */
using System.Linq;
using System.Net.Mail;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message.EmailMessage
{
    public class BehavioralHealthSendEmailMessageToPatient : IBehavioralHealthSendMessageToPatient
    {
        private readonly IEmailSvcFactory emailSvcFactory;
        private readonly ISendEmailArgumentsCreator sendEmailArgumentsCreator;
        /// <summary>
        /// Current is read once, when the object is constructed, and this instance keeps logging to
        /// that logger even if Current changes later.
        /// </summary>
        private readonly IBatchProcessLog batchProcessLogger = BatchProcessLogger.Current;

        public BehavioralHealthSendEmailMessageToPatient(IEmailSvcFactory emailSvcFactory, ISendEmailArgumentsCreator sendEmailArgumentsCreator)
        {
            this.emailSvcFactory = emailSvcFactory;
            this.sendEmailArgumentsCreator = sendEmailArgumentsCreator;
            // The factory finds this sender by this key, and EmailBehavioralHealthMessageSender
            // asks for "email".
            MessageType = "email";
        }

        public string MessageType { get; set; }

        public void SendMessage(SendMessageToPatientContext sendMessageToPatientContext)
        {
            var sendArguments = sendEmailArgumentsCreator.Create(sendMessageToPatientContext);
            // Null or empty addresses are skipped without touching a counter, so a list of three
            // addresses with an empty middle one makes two attempts. SendCounters must be set,
            // because each attempt increments it.
            foreach (var toEmailAddress in sendArguments.ToEmailAddresses
                .Where(emailAddress => !string.IsNullOrEmpty(emailAddress)))
            {
                batchProcessLogger.Debug("Patient Marketing: Sending Email Messages for " + sendArguments.FullName + " from " + sendArguments.FromEmailAddress +" to " + toEmailAddress);
                if (SendMessageToEmailAddress(sendMessageToPatientContext, toEmailAddress, sendArguments))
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
        /// Returns true only when the send counted as sent. That case goes to the email history and
        /// every other case goes to the failed history. Each entry carries IsSendingEnabled, so a
        /// suppressed send can be told apart from a real one.
        /// </summary>
        private bool SendMessageToEmailAddress(SendMessageToPatientContext sendMessageToPatientContext, string toEmailAddress, EmailSendAguments sendArguments)
        {
            bool messageSent = false;
            if (SendEmailMessageViaEmailService(sendMessageToPatientContext.ObjectContext, toEmailAddress, sendArguments))
            {
                messageSent = true;
                var sendHistory = new SendHistoryData
                                  {
                                      SendTime = System.DateTime.Now,
                                      FormattingTemplateId = sendMessageToPatientContext.FormattingTemplateId,
                                      DestinationType = "email",
                                      SentAsEmail = true,
                                      EmailAddress = toEmailAddress,
                                      Status = "email sent",
                                      IsSendingEnabled = sendArguments.IsEmailSendingEnabled,
                                      Subject = sendArguments.Subject
                    };
                sendMessageToPatientContext.DetailDocument.AddSendEmailHistory(sendHistory);
            }
            else
            {
                var sendHistory = new SendHistoryData
                {
                    SendTime = System.DateTime.Now,
                    FormattingTemplateId = sendMessageToPatientContext.FormattingTemplateId,
                    DestinationType = "email",
                    SentAsEmail = false,
                    EmailAddress = toEmailAddress,
                    Status = "email not sent",
                    IsSendingEnabled = sendArguments.IsEmailSendingEnabled,
                    Subject = sendArguments.Subject
                };
                sendMessageToPatientContext.DetailDocument.AddSendFailedHistory(sendHistory);
            }
            return messageSent;
        }

        /// <summary>
        /// There are three outcomes. With sending enabled, the result is the email service's own
        /// result. With sending disabled and ReturnEmailSendFailTestingOnly set, it is false.
        /// Otherwise it is true after an info log, so a suppressed email is recorded as sent.
        /// </summary>
        private bool SendEmailMessageViaEmailService(Neo.Core.ObjectContext objectContext, string toEmailAddress, EmailSendAguments sendArguments)
        {
            if (sendArguments.IsEmailSendingEnabled)
            {
                var iEmailSvc = emailSvcFactory
                                .GetEmailSvc(objectContext);
                var sendSuccess = iEmailSvc.SendEmail(objectContext,
                                                      sendArguments.FromEmailAddress, 
                                                      toEmailAddress,
                                                      sendArguments.Subject,
                                                      sendArguments.Message,
                                                      true);
                return sendSuccess;
            }
            if (sendArguments.ReturnEmailSendFailTestingOnly)
            {
                return false;
            }
            batchProcessLogger.Info("Patient Marketing: email sending not enabled for test customers FROM " + sendArguments.FromEmailAddress + " TO: " + toEmailAddress);
            return true;
        }

    }
}
