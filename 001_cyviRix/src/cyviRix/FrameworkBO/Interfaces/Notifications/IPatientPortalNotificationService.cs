/*
 * Sends patient-portal email notifications of the kind picked by
 * PatientPortalEmailNotificationEnum, and returns a NotificationStatus inside a CommandResult.
 */
using AppService.Core.Models.Notifications;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Notifications
{
    public interface IPatientPortalNotificationService
    {
        /// <summary>
        /// Keyed by a portal patient ID, whereas SendAccountNotification below is keyed by a portal
        /// user ID.
        /// </summary>
        CommandResult<NotificationStatus> SendNewInfoNotification(ObjectContext objectContext, Guid patientPortalPatientId, PatientPortalEmailNotificationEnum notificationEnum, Guid currentUserId);
        CommandResult<NotificationStatus> SendAccountNotification(ObjectContext objectContext, Guid patientPortalUserId, PatientPortalEmailNotificationEnum notificationEnum, Guid currentUserId);
    }
}
