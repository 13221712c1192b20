/*
 * Sends a new-patient notification given the patient, formatting model and current user IDs, and
 * returns its NotificationStatus in a CommandResult.
 */
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Notifications
{
    public interface IPatientNotificationService
    {
        CommandResult<NotificationStatus> SendNewPatientNotification(ObjectContext objectContext, Guid patientId, Guid formattingModelId, Guid currentUserId);
    }
}
