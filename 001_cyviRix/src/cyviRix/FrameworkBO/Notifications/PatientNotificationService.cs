/*
 * Sends a welcome notification to a newly added patient. It builds the subject from the practice
 * name in the first practice settings record and checks that the patient exists. It then passes
 * the send to the injected provider, turning any provider failure into a new failure result.
 */
#region

using System;
using AppService.Core.Models.FormattingModels;
using AppService.Core.Models.Notifications;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.Notifications;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

#endregion

namespace cyviRix.FrameworkBO.Notifications
{
	public class PatientNotificationService : IPatientNotificationService
	{
		private readonly INotificationSendingProvider _notificationSendingProvider;

		public PatientNotificationService(INotificationSendingProvider notificationSendingProvider)
		{
			_notificationSendingProvider = notificationSendingProvider;
		}

		public CommandResult<NotificationStatus> SendNewPatientNotification(ObjectContext objectContext, Guid patientId, Guid formattingModelId, Guid currentUserId)
		{
			// A null practice name is not rejected here, so concatenation would leave the subject
			// as "Welcome to ".
			var practiceName = GetPracticeName(objectContext);
			var subject = "Welcome to " + practiceName;
			// The loaded patient serves only as an existence check; the provider is called with
			// the caller's patientId, not with any field of this record.
			var patient = new PatientFactory(objectContext).FindObject(patientId);

			if (patient != null)
			{
				var status = _notificationSendingProvider.SendPatientNotification(patientId, formattingModelId,
					currentUserId, NotificationSendGroup.PatientMessage, subject);

				if (status.IsSuccess)
				{
					return status;
				}
				else
				{
					// Only the provider's first error is kept, wrapped in a fresh failure result.
					return CommandResult.Failure<NotificationStatus>(status.GetFirstError());
				}
			}

			else
			{
				return CommandResult.Failure<NotificationStatus>(
					"Unable to send notification. Cannot find patient.");
			}
		}

		private string GetPracticeName(ObjectContext objectContext)
		{
			var practiceSettingsFactory = new PracticeSettingsFactory(objectContext);
			var practiceSettings = practiceSettingsFactory.FindAllObjects();

			// The name comes from the first record returned; the null-conditional gives a null
			// name when that entry is null.
			return practiceSettings[0]?.Name;
		}
	}
}
