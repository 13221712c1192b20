/*
 * Sends a statement-available notification for one statement batch detail within an object context
 * and returns the notification status.
 */
using System;
using Neo.Core;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.Statements
{
    public interface IStatementNotificationSenderService
    {
        NotificationStatus SendStatementAvailableNotification(
            ObjectContext objectContext, 
            Guid statementBatchDetailUid);
    }
}
