/*
 * Sends patient portal emails for events such as welcome, password change or reset, and message
 * alerts. Each public method reads the practice name from the first practice settings record,
 * builds the subject from the event type and resolves the recipient. It then picks a formatting
 * template for that event and recipient kind and hands the send to the injected provider.
 * SendAccountNotification also accepts an account responsible party as the recipient when no
 * patient matches the id. Every failed step returns a failure result carrying a message.
 */
using System;
using AppService.Core.Models.FormattingModels;
using AppService.Core.Models.Notifications;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.Notifications;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Notifications.PatientPortal
{
	public class PatientPortalNotificationService : IPatientPortalNotificationService
	{
		private readonly INotificationSendingProvider _notificationSendingProvider;

		public PatientPortalNotificationService(INotificationSendingProvider notificationSendingProvider)
		{
			_notificationSendingProvider = notificationSendingProvider;
		}

		public CommandResult<NotificationStatus> SendNewInfoNotification(ObjectContext objectContext,
			Guid patientPortalPatientId, PatientPortalEmailNotificationEnum notificationEnum, Guid currentUserId)
		{
			// There is no check for a missing practice name here, so a null name gives a subject
			// such as "Welcome to the  Patient Portal".
			var practiceName = GetPracticeName(objectContext);
			var subject = GetSubject(notificationEnum, practiceName);
			var patient = new PatientFactory(objectContext).FindObject(patientPortalPatientId);

			if (patient != null)
			{
				// Templates are always requested for the Patient root object. Each of the five
				// events handled in GetFormattingTemplate has a Patient template, and any other
				// event value fails here.
				var formattingModelResult =
					GetFormattingTemplate(notificationEnum, FormattingModelRootObjectEnum.Patient);

				if (formattingModelResult.IsSuccess)
				{
					var formattingModelId = formattingModelResult.Result;

					// The provider is addressed by the record's PersonUid rather than by the id
					// passed in.
					var status = _notificationSendingProvider.SendPatientNotification(patient.PersonUid,
						formattingModelId, currentUserId, NotificationSendGroup.PatientPortalMessage, subject);

					if (status.IsSuccess)
					{
						return status;
					}
					else
					{
						return CommandResult.Failure<NotificationStatus>(status.GetFirstError());
					}
				}

				// This is reached only when no template matched, and it returns the template
				// lookup's error description.
				return CommandResult.Failure<NotificationStatus>(formattingModelResult.GetErrorDescription());
			}

			else
			{
				// A missing patient yields a generic failure with no detail.
				return CommandResult.Failure<NotificationStatus>(
					$"Unable to send notification.");
			}
		}

		public CommandResult<NotificationStatus> SendAccountNotification(ObjectContext objectContext,
			Guid patientPortalUserId, PatientPortalEmailNotificationEnum notificationEnum, Guid currentUserId)
		{
			var practiceName = GetPracticeName(objectContext);
			// Unlike SendNewInfoNotification, this path refuses to send when the practice name is
			// null or empty.
			if (string.IsNullOrEmpty(practiceName))
			{
				return CommandResult.Failure<NotificationStatus>(
					"Practice name is not configured.");
			}

			var subject = GetSubject(notificationEnum, practiceName);

			// The id is tried as a patient first. Only when no patient is found is it looked up as
			// a responsible party, and after that as a plain person.
			var patient = new PatientFactory(objectContext).FindObject(patientPortalUserId);
			if (patient != null)
			{
				var formattingModelResult =
					GetFormattingTemplate(notificationEnum, FormattingModelRootObjectEnum.Patient);

				if (formattingModelResult.IsSuccess)
				{
					var formattingModelId = formattingModelResult.Result;

					var status = _notificationSendingProvider.SendPatientNotification(patient.PersonUid,
						formattingModelId, currentUserId, NotificationSendGroup.PatientPortalMessage, subject);

					if (status.IsSuccess)
					{
						return status;
					}
					else
					{
						return CommandResult.Failure<NotificationStatus>(status.GetFirstError());
					}
				}

				return CommandResult.Failure<NotificationStatus>(formattingModelResult.GetErrorDescription());
			}
			else
			{
				// This finds a responsible party whose PersonUid equals the portal user id, with
				// the id filling the {0} placeholder.
				var responsibleParty = new AccountResponsiblePartyFactory(objectContext).FindFirst("PersonUid = {0}",
					patientPortalUserId);

				if (responsibleParty != null)
				{
					// Responsible parties have templates only for WelcomeEmail and ChangePassword.
					// For example, ResetPassword or either message event fails here with "No
					// formatting model available."
					var arpFormattingModelResult = GetFormattingTemplate(notificationEnum,
						FormattingModelRootObjectEnum.AccountResponsibleParty);

					if (arpFormattingModelResult.IsSuccess)
					{
						var arpFormattingModelId = arpFormattingModelResult.Result;

						// The send goes through the responsible-party channel, keyed by
						// AccountResponsiblePartyUid, but stays in the PatientPortalMessage group.
						var status = _notificationSendingProvider.SendResponsiblePartyNotification(
							responsibleParty.AccountResponsiblePartyUid, arpFormattingModelId, currentUserId,
							NotificationSendGroup.PatientPortalMessage, subject);

						if (status.IsSuccess)
						{
							return status;
						}
						else
						{
							return CommandResult.Failure<NotificationStatus>(status.GetFirstError());
						}
					}

					return CommandResult.Failure<NotificationStatus>(arpFormattingModelResult.GetErrorDescription());
				}

				// This is reached when the id matches neither a patient nor a responsible party. A
				// matching person only produces a more specific error, and no notification is sent
				// either way.
				var person = new PersonFactory(objectContext).FindObject(patientPortalUserId);
				if (person != null)
				{
					return CommandResult.Failure<NotificationStatus>(
						$"Unable to send notification. User is not a patient or account responsbile party.");
				}

				return CommandResult.Failure<NotificationStatus>(
					$"Unable to send notification.");
			}
		}

		/// <summary>
		/// Maps each event to its subject. For example, practice "Example Clinic" with
		/// ResetPassword gives "Your Example Clinic Patient Portal account has been updated".
		/// ResetPassword and ChangePassword share a subject, and NewMessageFromPRM or any other
		/// value falls to the default, which matches the PatientPortalMessageNotification text.
		/// </summary>
		private string GetSubject(PatientPortalEmailNotificationEnum notificationEnum, string practiceName)
		{
			switch (notificationEnum)
			{
				case PatientPortalEmailNotificationEnum.WelcomeEmail:
					return "Welcome to the " + practiceName + " Patient Portal";
				case PatientPortalEmailNotificationEnum.ResetPassword:
					return "Your " + practiceName + " Patient Portal account has been updated";
				case PatientPortalEmailNotificationEnum.PatientPortalMessageNotification:
					return practiceName + " Patient Portal has a message for you";
				case PatientPortalEmailNotificationEnum.ChangePassword:
					return "Your " + practiceName + " Patient Portal account has been updated";
				default:
					return practiceName + " Patient Portal has a message for you";
			}
		}

		/// <summary>
		/// This is the same lookup as in PatientNotificationService: the name of the first practice
		/// settings record, or null when that entry is null.
		/// </summary>
		private string GetPracticeName(ObjectContext objectContext)
		{
			var practiceSettingsFactory = new PracticeSettingsFactory(objectContext);
			var practiceSettings = practiceSettingsFactory.FindAllObjects();

			return practiceSettings[0]?.Name;
		}

		/// <summary>
		/// The Guid returns here need an implicit conversion to CommandResult&lt;Guid&gt;. Every
		/// event and recipient pair without a case falls through to the same failure message.
		/// </summary>
		private CommandResult<Guid> GetFormattingTemplate(PatientPortalEmailNotificationEnum notificationEnum,
			FormattingModelRootObjectEnum origin)
		{
			switch (notificationEnum)
			{
				case PatientPortalEmailNotificationEnum.WelcomeEmail:

					switch (origin)
					{
						// A patient gets the default template, while a responsible party gets its
						// own variant.
						case FormattingModelRootObjectEnum.Patient:
							return SystemGuid.DefaultPortalWelcomeEmailTemplate;
						case FormattingModelRootObjectEnum.AccountResponsibleParty:
							return SystemGuid.ARP_PortalWelcomeEmailTemplate;
					}

					return CommandResult.Failure<Guid>("No formatting model available.");

				case PatientPortalEmailNotificationEnum.ChangePassword:

					switch (origin)
					{
						case FormattingModelRootObjectEnum.Patient:
							return SystemGuid.DefaultPortalChangePasswordEmailTemplate;
						case FormattingModelRootObjectEnum.AccountResponsibleParty:
							return SystemGuid.ARP_PortalChangePasswordEmailTempalte;
					}

					return CommandResult.Failure<Guid>("No formatting model available.");

				// Only patients have a template for this event and for the two message events
				// below.
				case PatientPortalEmailNotificationEnum.ResetPassword:

					switch (origin)
					{
						case FormattingModelRootObjectEnum.Patient:
							return SystemGuid.DefaultPortalResetPasswordFromPortalTemplate;
					}

					return CommandResult.Failure<Guid>("No formatting model available.");

				case PatientPortalEmailNotificationEnum.PatientPortalMessageNotification:

					switch (origin)
					{
						case FormattingModelRootObjectEnum.Patient:
							return SystemGuid.DefaultPortalMessageNotificationEmailTemplate;
					}

					return CommandResult.Failure<Guid>("No formatting model available.");

				case PatientPortalEmailNotificationEnum.NewMessageFromPRM:

					switch (origin)
					{
						case FormattingModelRootObjectEnum.Patient:
							return SystemGuid.DefaultPortalNewMessageFromPrmEmailTemplate;
					}

					return CommandResult.Failure<Guid>("No formatting model available.");
			}

			// This covers event values that have no case in the outer switch.
			return CommandResult.Failure<Guid>("No formatting model available.");
		}
	}
}
