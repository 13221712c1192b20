/*
 * Front door for email: sending with a notification callback, reading provider configuration, and
 * checking licence, setup, activation and connectivity. It can also activate a partner in test
 * mode and reset the blocked state.
 */
using System;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Reporting;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.Email.Interfaces {
	public interface IEmailService {
		EmailSendResponse Send(Models.Email email, NotificationEventCallbackDefinition notificationEventCallbackDefinition);
		/// <summary>
		/// workflowLog is optional; passing null means no workflow logging is requested.
		/// </summary>
		cyviRix.FrameworkBO.Services.Email.Models.EmailProviderConfiguration GetEmailProviderConfiguration(WorkflowLog workflowLog = null);     
		bool GetIsLicenced();
		bool GetIsSetup();
		bool GetIsActivated(WorkflowLog workflowLog = null);     
		bool GetIsProviderConnectionAvailable();
		bool Activate(Guid integrationPartnerUid, bool testMode);
		/// <summary>
		/// Returns a bool, so callers can tell whether the reset succeeded.
		/// </summary>
		bool ResetIsBlocked();
	}
}
