/*
 * Handles notification lifecycle callbacks for the patient portal: each callback resolves who the
 * notification was about, formats the recipients, and writes a line to the notification log.
 * GetIdentifiers turns the callback's entity identifier into a display name by reading either the
 * person or the account responsible party repository, and Delivered and Sent also write an audit
 * entry through the audit service. Every public callback returns silently when its args or
 * recipients are null. GetAqnString yields the string NotificationEventCallbackDirectory returns
 * for the ResponsibleParty send group.
 */
using System;
using System.Linq;
using cyviRix.Framework.Types;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using cyviRix.FrameworkBO.Services.Auditing.Interfaces;
using cyviRix.FrameworkBO.Services.Auditing.Models;
using cyviRix.FrameworkBO.Services.Notifications;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using AuditEntryDto = cyviRix.FrameworkBO.Services.Auditing.AuditEntryDto;

namespace FrameworkBO.Server.Notifications.NotificationEvents.ApplicationEvents
{
	public class PatientPortalNotificationEventCallbackHandler : NotificationEventCallbackHandlerBase
	{
		private readonly IAccountResponsiblePartyRepository accountResponsiblePartyRepository;
		private readonly IPersonRepository personRepository;
		private readonly IServerAuditService serverAuditService;

		public PatientPortalNotificationEventCallbackHandler(IServerAuditService serverAuditService, IPersonRepository personRepository, IAccountResponsiblePartyRepository accountResponsiblePartyRepository)
		{
			this.serverAuditService = serverAuditService;
			this.personRepository = personRepository;
			this.accountResponsiblePartyRepository = accountResponsiblePartyRepository;
		}

		public static string GetAqnString()
		{
			// Must match this class's namespace, type name and assembly exactly; renaming or
			// moving the class without updating it leaves the string naming a type that no longer
			// resolves.
			return "FrameworkBO.Server.Notifications.NotificationEvents.ApplicationEvents.PatientPortalNotificationEventCallbackHandler, FrameworkBO";
		}

		public override string GetAqn()
		{
			return GetAqnString();
		}

		public override void Processed(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime)
		{
			if(callbackArgs == null || recipients == null)
				return;
			// When at least one email address is present the phone numbers are ignored, e.g.
			// recipients with one email and two phone numbers are logged by the email alone; phone
			// numbers are listed only when the email list is empty.
			var details = recipients.EmailAddresses.Any() ? CreateListOfEmailAddresses(recipients.EmailAddresses) : CreateListOfPhoneNumbers(recipients.PhoneNumbers);
			var identifiers = GetIdentifiers(callbackArgs);
			NotificationLogger.Current.Info($"PatientPortalNotificationEventCallbackHandler.Processed: {identifiers.fullName} {details} {identifiers.prmEntityType} {identifiers.uid} Processed Time {processedTime}");
		}

		public override void Delivered(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime)
		{
			if(callbackArgs == null || recipients == null)
				return;
			string details = recipients.EmailAddresses.Any() ? CreateListOfEmailAddresses(recipients.EmailAddresses) : CreateListOfPhoneNumbers(recipients.PhoneNumbers);
			var identifiers = GetIdentifiers(callbackArgs);

			NotificationLogger.Current.Info($"PatientPortalNotificationEventCallbackHandler.Delivered: {identifiers.fullName} {details} {identifiers.prmEntityType} {identifiers.uid} Processed Time {processedTime}");
			// Audits after logging; the audit entry carries a patient uid only when the identified
			// entity is a person.
			AuditNotificationDelivered(identifiers.uid, identifiers.fullName, details, identifiers.isPatient, processedTime);
		}

		/// <summary>
		/// Logs and audits the send, recording the recipient string built below and the entity's
		/// identity.
		/// </summary>
		public override void Sent(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, string details, string summary)
		{
			if(callbackArgs == null || recipients == null)
				return;
			var recipient = recipients.EmailAddresses.Any() ? CreateListOfEmailAddresses(recipients.EmailAddresses) : CreateListOfPhoneNumbers(recipients.PhoneNumbers);
			var identifiers = GetIdentifiers(callbackArgs);
			NotificationLogger.Current.Info($"PatientPortalNotificationEventCallbackHandler.Sent: {identifiers.fullName} {recipient} {identifiers.prmEntityType} {identifiers.uid}");
			AuditNotificationSent(identifiers.uid, identifiers.fullName, recipient, identifiers.isPatient);
		}

		/// <summary>
		/// Logs the failure with the caller's summary and details alongside the recipient and
		/// entity; no audit entry is written for failures.
		/// </summary>
		public override void SendFailure(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, string details, string summary)
		{
			if(callbackArgs == null || recipients == null)
				return;
			var recipient = recipients.EmailAddresses.Any() ? CreateListOfEmailAddresses(recipients.EmailAddresses) : CreateListOfPhoneNumbers(recipients.PhoneNumbers);
			var identifiers = GetIdentifiers(callbackArgs);
			NotificationLogger.Current.Info($"PatientPortalNotificationEventCallbackHandler.SendFailure: {identifiers.fullName} {recipient} {summary} {details} {identifiers.prmEntityType} {identifiers.uid}");
		}

		/// <summary>
		/// Unsubscribe callbacks here are only logged; they write no audit entry and change no
		/// stored preference.
		/// </summary>
		public override void Unsubscribed(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime)
		{
			if(callbackArgs == null || recipients == null)
				return;
			string details = recipients.EmailAddresses.Any() ? CreateListOfEmailAddresses(recipients.EmailAddresses) : CreateListOfPhoneNumbers(recipients.PhoneNumbers);
			var identifiers = GetIdentifiers(callbackArgs);
			NotificationLogger.Current.Info($"PatientPortalNotificationEventCallbackHandler.Unsubscribed: {identifiers.fullName} {details} {identifiers.prmEntityType} {identifiers.uid} {processedTime}");
		}

		public override void GroupUnsubscribe(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime, NotificationSendGroup notificationSendGroup)
		{
			if(callbackArgs == null || recipients == null)
				return;
			string details = recipients.EmailAddresses.Any() ? CreateListOfEmailAddresses(recipients.EmailAddresses) : CreateListOfPhoneNumbers(recipients.PhoneNumbers);
			var identifiers = GetIdentifiers(callbackArgs);
			NotificationLogger.Current.Info($"PatientPortalNotificationEventCallbackHandler.GroupUnsubscribe: {identifiers.fullName} {details} {identifiers.prmEntityType} {identifiers.uid} {processedTime}");
		}

		/// <summary>
		/// The uid goes into the message text for every entity type but is attached as the patient
		/// uid only for persons; for responsible parties Guid.Empty is passed so WriteAudit leaves
		/// PatientUid unset.
		/// </summary>
		private void AuditNotificationDelivered(Guid uid, string fullName, string recipients, bool isPatient, DateTime processedTime)
		{
			string message = $"Notification Delivered to {fullName} for Patient Portal at {recipients} {uid} Processed Time {processedTime}";
			WriteAudit(message, isPatient ? uid : Guid.Empty);
		}

		private void AuditNotificationSent(Guid uid, string fullName, string recipients, bool isPatient)
		{
			string message = $"Notification Sent to {fullName} for Patient Portal at {recipients} {uid}";
			WriteAudit(message, isPatient ? uid : Guid.Empty);
		}

		/// <summary>
		/// Every entry is typed "notification", and Guid.Empty acts as the marker for an entry with
		/// no patient.
		/// </summary>
		private void WriteAudit(string message, Guid patientUid)
		{
			var auditEntry = new AuditEntryDto
			{
				Message = message,
				AuditType = "notification"
			};

			if(patientUid != Guid.Empty)
				auditEntry.PatientUid = patientUid;

			serverAuditService.WriteAudit(auditEntry);
		}

		/// <summary>
		/// Picks the repository by identifier type: a Person is looked up as a person, every other
		/// type as an account responsible party. The args must carry a PrmEntityIdentifier, since
		/// it is dereferenced without a check.
		/// </summary>
		private (bool isPatient, string prmEntityType, string fullName, Guid uid) GetIdentifiers(NotificationEventCallbackArgs callbackArgs)
		{
			bool isPatient = callbackArgs.PrmEntityIdentifier.PrmEntityType == PrmEntityIdentifierType.Person;
			var entityType = callbackArgs.PrmEntityIdentifier.PrmEntityType.ToString();
			var uid = callbackArgs.PrmEntityIdentifier.Uid;
			string fullName = isPatient ? GetPatientName(uid) : GetResponsiblePartyName(uid);
			return (isPatient, entityType, fullName, uid);
		}

		/// <summary>
		/// Falls back to the literal "unknown" when no person is found, so a missing record still
		/// yields readable log and audit text.
		/// </summary>
		private string GetPatientName(Guid personUid)
		{
			PersonDto person = personRepository.Read(personUid);
			if(person != null)
				return person.FullName;
			return "unknown";

		}

		/// <summary>
		/// Same fallback as GetPatientName, using the responsible party's Name.
		/// </summary>
		private string GetResponsiblePartyName(Guid responsiblePartyUid)
		{
			AccountResponsiblePartyDto responsibleParty = accountResponsiblePartyRepository.Read(responsiblePartyUid);
			if(responsibleParty != null)
				return responsibleParty.Name;
			return "unknown";

		}
	}
}
