/*
 * Sends the statement-available notification for one statement batch detail and returns the
 * status.
 */
using System;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.BatchProcessing.Interfaces {
	public interface IStatementNotificationSenderService {
		NotificationStatus SendStatementAvailableNotification(ObjectContext objectContext, Guid statementBatchDetailUid);     
	}
}
