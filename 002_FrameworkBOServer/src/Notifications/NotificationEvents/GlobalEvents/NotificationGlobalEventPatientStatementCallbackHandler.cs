/*
 * Applies global subscription events for the Patient send group by switching whether statement
 * notifications may be sent: a group resubscribe marks the recipients as allowed, while a single
 * or group unsubscribe marks them as not allowed, each after logging the recipients. The
 * dispatch's spam report reaches this handler as an unsubscribe, so a spam report also blocks
 * statement notifications.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Framework.Util;
namespace FrameworkBO.Server.Notifications.NotificationEvents.GlobalEvents
{
	public class NotificationGlobalEventPatientStatementCallbackHandler : NotificationGlobalEventCallbackHandlerBase
	{

		private readonly IAccountResponsiblePartyStatementsRepository accountResponsiblePartyStatementsRepository;

		public NotificationGlobalEventPatientStatementCallbackHandler(IAccountResponsiblePartyStatementsRepository accountResponsiblePartyStatementsRepository)
		{
		
			this.accountResponsiblePartyStatementsRepository = accountResponsiblePartyStatementsRepository;
		}

		/// <summary>
		/// The lookup matches this value, so events for the Patient send group are routed here.
		/// </summary>
		public override NotificationSendGroup SendGroup => NotificationSendGroup.Patient;

		public override void GroupResubscribe(NotificationRecipients recipients, DateTime processedTime)
		{
			if(recipients == null)
				return;
			// Only email addresses are logged, with no phone fallback; the whole recipients object
			// still goes to the repository.
			string details = CreateListOfEmailAddresses(recipients.EmailAddresses);
			NotificationLogger.Current.Info("NotificationGlobalEventPatientStatementCallbackHandler.GroupResubscribe: " + details + " ");
			accountResponsiblePartyStatementsRepository.UpdateSendStatementNotificationAllowed(recipients);
		}

		public override void GroupUnsubscribe(NotificationRecipients recipients, DateTime processedTime)
		{
			if(recipients == null)
				return;
			string details = CreateListOfEmailAddresses(recipients.EmailAddresses);
			NotificationLogger.Current.Info("NotificationGlobalEventPatientStatementCallbackHandler.GroupUnsubscribe: " + details + " ");
			accountResponsiblePartyStatementsRepository.UpdateSendStatementNotificationNotAllowed(recipients);
		}


		public override void Unsubscribed(NotificationRecipients recipients, DateTime processedTime)
		{
			if(recipients == null)
				return;
			string details = CreateListOfEmailAddresses(recipients.EmailAddresses);
			NotificationLogger.Current.Info("NotificationGlobalEventPatientStatementCallbackHandler.Unsubscribed: " + details + " ");
			accountResponsiblePartyStatementsRepository.UpdateSendStatementNotificationNotAllowed(recipients);
		}

		private string CreateListOfEmailAddresses(IEnumerable<EmailAddress> emailAddresses)
		{
			string details = emailAddresses.ItemsToString();
			return details;
		}
	}
}
