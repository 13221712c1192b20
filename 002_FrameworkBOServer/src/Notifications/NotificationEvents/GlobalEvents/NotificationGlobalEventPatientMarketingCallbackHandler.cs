/*
 * Applies global unsubscribe events for the PatientMarketing send group: the recipients are logged
 * and then passed to the person patient marketing repository to be unsubscribed from marketing
 * email. A single unsubscribe and a group unsubscribe take the same path, and the lookup selects
 * this handler through its SendGroup value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.Framework.Util;

namespace FrameworkBO.Server.Notifications.NotificationEvents.GlobalEvents
{
	public class NotificationGlobalEventPatientMarketingCallbackHandler : NotificationGlobalEventCallbackHandlerBase
	{
		private readonly IPersonPatientMarketingRepository personPatientMarketingRepository;

		public NotificationGlobalEventPatientMarketingCallbackHandler(IPersonPatientMarketingRepository personPatientMarketingRepository)
		{
			this.personPatientMarketingRepository = personPatientMarketingRepository;
		}

		/// <summary>
		/// NotificationGlobalEventLookup matches on this value, so changing it moves this handler
		/// to another send group.
		/// </summary>
		public override NotificationSendGroup SendGroup => NotificationSendGroup.PatientMarketing;

		public override void Unsubscribed(NotificationRecipients recipients, DateTime processedTime)
		{
			if(recipients == null)
				return;
			// Emails take precedence: phone numbers are logged only when there is no email
			// address, though the full recipients object is still passed to the repository.
			string details = recipients.EmailAddresses.Any() ? CreateListOfEmailAddresses(recipients.EmailAddresses) : CreateListOfPhoneNumbers(recipients.PhoneNumbers);
			NotificationLogger.Current.Info("NotificationGlobalEventPatientMarketingCallbackHandler.Unsubscribed: " + details);
			personPatientMarketingRepository.UnsubscribeFromPatientMarketingEmail(recipients);
		}


		public override void GroupResubscribe(NotificationRecipients recipients, DateTime processedTime)
		{
			if(recipients == null)
				return;
			string details = recipients.EmailAddresses.Any() ? CreateListOfEmailAddresses(recipients.EmailAddresses) : CreateListOfPhoneNumbers(recipients.PhoneNumbers);
			NotificationLogger.Current.Info("NotificationGlobalEventPatientMarketingCallbackHandler.GroupResubscribe: " + details + " NOT IMPLEMENTED");
		}

		public override void GroupUnsubscribe(NotificationRecipients recipients, DateTime processedTime)
		{
			if(recipients == null)
				return;
			string details = recipients.EmailAddresses.Any() ? CreateListOfEmailAddresses(recipients.EmailAddresses) : CreateListOfPhoneNumbers(recipients.PhoneNumbers);
			NotificationLogger.Current.Info("NotificationGlobalEventPatientMarketingCallbackHandler.GroupUnsubscribe: " + details);
			personPatientMarketingRepository.UnsubscribeFromPatientMarketingEmail(recipients);
		}

		private string CreateListOfEmailAddresses(IEnumerable<EmailAddress> emailAddresses)
		{
			string details = emailAddresses.ItemsToString();
			return details;
		}

		/// <summary>
		/// Joins the numbers with a comma and space, e.g. ["a", "b"] gives "a, b"; a null list
		/// gives null, which the log line concatenates as empty text.
		/// </summary>
		private string CreateListOfPhoneNumbers(IEnumerable<string> phoneNumbers)
		{
			if(phoneNumbers == null)
				return null;
			string details = string.Join(", ", phoneNumbers);
			return details;
		}
	}
}
