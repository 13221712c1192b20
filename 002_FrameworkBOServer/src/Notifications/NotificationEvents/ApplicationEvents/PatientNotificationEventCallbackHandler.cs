/*
 * Handles notification status callbacks for patients. Each event is logged with the patient's
 * name, the recipient addresses and the patient uid, and sent and delivered notifications also get
 * audit entries. Every override first returns if the callback args or recipients are null. It then
 * builds a recipient string from the email addresses when there are any, or from the phone numbers
 * otherwise, resolves the person uid from the callback's entity identifier, and reads the person's
 * full name from the repository. Processed, SendFailure, GroupUnsubscribe and Unsubscribed only
 * log.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Auditing.Interfaces;
using cyviRix.FrameworkBO.Services.Auditing.Models;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using cyviRix.Prm.BusinessObject;
using System;
using System.Linq;
using AuditEntryDto = cyviRix.FrameworkBO.Services.Auditing.AuditEntryDto;

namespace FrameworkBO.Server.Notifications.NotificationEvents.ApplicationEvents
{
    public class PatientNotificationEventCallbackHandler : NotificationEventCallbackHandlerBase
    {
        private readonly IServerAuditService serverAuditService;
        private readonly IPersonRepository personRepository;

        public PatientNotificationEventCallbackHandler(IServerAuditService serverAuditService, IPersonRepository personRepository)
        {
            this.serverAuditService = serverAuditService;
            this.personRepository = personRepository;
        }

        /// <summary>
        /// Returns a fixed string holding this handler's full type name followed by its assembly
        /// name. GetAqn returns the same value, so the string can be had with or without an
        /// instance.
        /// </summary>
        public static string GetAqnString()
        {
            return "FrameworkBO.Server.Notifications.NotificationEvents.ApplicationEvents.PatientNotificationEventCallbackHandler, FrameworkBO";
        }

        public override string GetAqn()
        {
            return GetAqnString();
        }

        public override void Processed(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime)
        {
            // Missing args or recipients end the callback with no log and no repository read.
            if (callbackArgs == null || recipients == null)
            {
                return;
            }
            
            // Email addresses take priority: a recipient set with both emails and phone numbers is
            // shown as the email list alone.
            string recipient = recipients.EmailAddresses.Any() ? CreateListOfEmailAddresses(recipients.EmailAddresses) : CreateListOfPhoneNumbers(recipients.PhoneNumbers);
            Guid personUid = GetPersonUid(callbackArgs);
            // Each callback costs one repository read; an undefined identifier yields Guid.Empty,
            // which is still passed to the read.
            string fullName = GetPatientName(personUid);

            NotificationLogger.Current.Info($"PatientNotificationEventCallbackHandler.Processed: {fullName} {recipient} {personUid} {processedTime}");
        }

        /// <summary>
        /// Sent receives details and summary rather than a time; it logs the recipient and then
        /// records an audit entry.
        /// </summary>
        public override void Sent(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, string details, string summary)
        {
            if (callbackArgs == null || recipients == null)
            {
                return;
            }
            string recipient = recipients.EmailAddresses.Any() ? CreateListOfEmailAddresses(recipients.EmailAddresses) : CreateListOfPhoneNumbers(recipients.PhoneNumbers);
            Guid personUid = GetPersonUid(callbackArgs);
            string fullName = GetPatientName(personUid);

            NotificationLogger.Current.Info($"PatientNotificationEventCallbackHandler.Sent: {fullName} {recipient} {personUid}");
            
            // The audit follows the log line, so the event is logged even if the audit write
            // fails.
            AuditNotificationSent(personUid, fullName, recipient);
        }

        /// <summary>
        /// Delivered has the same shape as Sent but takes the processing time, which appears in the
        /// log line and not in the audit text.
        /// </summary>
        public override void Delivered(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime)
        {
            if (callbackArgs == null || recipients == null)
            {
                return;
            }
            string recipient = recipients.EmailAddresses.Any() ? CreateListOfEmailAddresses(recipients.EmailAddresses) : CreateListOfPhoneNumbers(recipients.PhoneNumbers);
            Guid personUid = GetPersonUid(callbackArgs);
            string fullName = GetPatientName(personUid);

            NotificationLogger.Current.Info($"PatientNotificationEventCallbackHandler.Delivered: {fullName} {recipient} {personUid} {processedTime}");
            
            AuditNotificationDelivered(personUid, fullName, recipient);
        }

        public override void SendFailure(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, string details, string summary)
        {
            if (callbackArgs == null || recipients == null)
            {
                return;
            }
            string recipient = recipients.EmailAddresses.Any() ? CreateListOfEmailAddresses(recipients.EmailAddresses) : CreateListOfPhoneNumbers(recipients.PhoneNumbers);
            Guid personUid = GetPersonUid(callbackArgs);
            string fullName = GetPatientName(personUid);
            // Summary and details are logged here but not audited, and the person uid is not part
            // of this line.
            NotificationLogger.Current.Info("PatientNotificationEventCallbackHandler.SendFailure: " + fullName + " " + recipient + " " + summary + " " + details);
        }

        public override void GroupUnsubscribe(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime, NotificationSendGroup notificationSendGroup)
        {
            if (callbackArgs == null || recipients == null)
            {
                return;
            }
            string recipient = recipients.EmailAddresses.Any() ? CreateListOfEmailAddresses(recipients.EmailAddresses) : CreateListOfPhoneNumbers(recipients.PhoneNumbers);
            Guid personUid = GetPersonUid(callbackArgs);
            string fullName = GetPatientName(personUid);

            NotificationLogger.Current.Info($"PatientNotificationEventCallbackHandler.GroupUnsubscribe: {fullName} {recipient} {personUid} {processedTime}");
        }

        public override void Unsubscribed(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime)
        {
            if (callbackArgs == null || recipients == null)
            {
                return;
            }
            string recipient = recipients.EmailAddresses.Any() ? CreateListOfEmailAddresses(recipients.EmailAddresses) : CreateListOfPhoneNumbers(recipients.PhoneNumbers);
            Guid personUid = GetPersonUid(callbackArgs);
            string fullName = GetPatientName(personUid);

            NotificationLogger.Current.Info($"PatientNotificationEventCallbackHandler.Unsubscribed: {fullName} {recipient} {personUid} {processedTime}");
        }

        private void AuditNotificationDelivered(Guid patientUid, string fullName, string recipients)
        {
            // Unlike the sent audit, the delivered message leaves the patient uid out of its text;
            // both entries still carry it in PatientUid.
            string message = "Notification Delivered to " + fullName + " at " + recipients;
            WriteAudit(message, patientUid);
        }

        private void AuditNotificationSent(Guid patientUid, string fullName, string recipients)
        {
            string message = $"Notification sent to {fullName} at {recipients} {patientUid}";
            WriteAudit(message, patientUid);
        }

        /// <summary>
        /// Each audit entry is typed "notification" and linked to the patient through PatientUid,
        /// which is Guid.Empty when the callback had no defined identifier.
        /// </summary>
        private void WriteAudit(string message, Guid personUid)
        {
            AuditEntryDto auditEntryDto = new AuditEntryDto
            {
                Message = message,
                PatientUid = personUid,
                AuditType = "notification"
            };

            serverAuditService.WriteAudit(auditEntryDto);
        }

        /// <summary>
        /// IsUndefined guards the access to PrmEntityBaseIdentifier; a defined identifier yields
        /// its base Uid.
        /// </summary>
        private Guid GetPersonUid(NotificationEventCallbackArgs callbackArgs)
        {
            if (callbackArgs.PrmEntityIdentifier.IsUndefined())
            {
                return Guid.Empty;
            }

            return callbackArgs.PrmEntityIdentifier.PrmEntityBaseIdentifier.Uid;
        }

        /// <summary>
        /// A null result from the repository yields the literal "unknown", so a missing person
        /// still shows a placeholder in log and audit text.
        /// </summary>
        private string GetPatientName(Guid personUid)
        {
            PersonDto person = personRepository.Read(personUid);
            if (person != null)
            {
                return person.FullName;
            }
            return "unknown";
        }
    }
}
