using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses;

namespace cyviRix.FrameworkBO.Services.Email.Interfaces {
	/// <summary>
	/// Manages SendGrid global and group suppressions.
	/// </summary>
	public interface ISendGridSuppressionService {
		SuppressionResponse_RecipientEmailWithCreated_List GetListGlobal();
		SuppressionResponse_RecipientEmailWithGroupDetailsList GetListGroup();
		/// <summary>
		/// Returns the suppressed addresses for one unsubscribe group.
		/// </summary>
		SuppressionResponse_RecipientEmails		GetListGroupByGroup(EmailUnsubscribeGroupDto unsubscribeGroup);
		/// <summary>
		/// Looks up the global suppression state of one address.
		/// </summary>
		SuppressionResponse_RecipientEmail GetGlobal(string emailAddress);

		/// <summary>
		/// Create and Delete act on one address within one unsubscribe group.
		/// </summary>
		SuppressionResponse_RecipientEmail Create(string emailAddress, EmailUnsubscribeGroupDto unsubscribeGroup);
		SuppressionResponse_None Delete(string emailAddress, EmailUnsubscribeGroupDto unsubscribeGroup);

	}

	/// <summary>
	/// Parsed form of a single webhook event.
	/// </summary>
	public interface ISendGridWebHookResponse {
		List<String> Errors { get; }
		/// <summary>
		/// When this is false, the reasons are in Errors.
		/// </summary>
		Boolean IsValid { get; }
		EmailStatusChangeRequest StatusChangeRequest { get; }

		// We are adding this so the parsed sendGridWebHookEvent will know if it went to the notification 
		// listener yet or not.  There were cases where we were sending emails one at a time and then 
		// receiving the WebHook these events were being processed twice and causing exceptions
		// Now however, since the only way to send to the notification listener is via the processed response
		// the processed EmailStatusChange detail will receive this setter and be updated with the result so
		// this won't happen again.
		Boolean HasBeenSentToNotificationListener { get; set; }
	}
}
