using cyviRix.FrameworkBO.Services.Email.Models;
using System;
using System.Collections.Generic;
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Services.Email;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Interfaces.ClientEndpoints
{
    /// <summary>
    /// Defines interface for client proxy to invoke granular commands to email tracking data and email service data.
    /// </summary>
    [WcfDependencyInjection]
    public interface IEmailClientEndpoint
    {
        /// <summary>
        /// Sends email via SMTP and creates email tracking entry.
        /// </summary>
        EmailSendResponse SendTestEmailOnly(Email email, NotificationEventCallbackDefinition notificationEventCallbackDefinition);

        /// <summary>
        /// Read email status information within the recent time (today and past 30 days) for the filtered email address.
        /// </summary>
        IEnumerable<EmailStatusDto> ReadEmailStatusList(string emailAddressFilter);

        /// <summary>
        /// Process email block/unblock status change request.
        /// </summary>
        bool ProcessEmailStatusChangeRequest(EmailStatusChangeRequest emailStatusChangeRequest, Guid modifiedByUid);

        /// <summary>
        /// Return detailed email tracking and response data about given email tracking UID.
        /// </summary>
        EmailTrackingAndResponseDetail ReadEmailTrackingAndResponseDetail(Guid emailTrackingUid);

        /// <summary>
        /// Read the email tracking single record with the latest sent date/time for the given email address.
        /// </summary>
        /// <returns>Most recent email sent to emailAddress (or null if none were found).</returns>
        EmailTrackingDto ReadEmailTrackingLastRecord(string emailAddress);

        /// <summary>
        /// Get email block status from local data, or from provider as needed.
        /// </summary>
        /// <param name="emailAddress">Customer email address</param>
        /// <returns>Block status with email address and status</returns>
        EmailBlockStatus GetEmailBlockStatusWithProviderRefresh(string emailAddress);

        /// <summary>
        /// Can We Connect to the provider?
        /// </summary>
        bool GetIsProviderConnectionAvailable();

        /// <summary>
        /// Data from email tracking service
        /// </summary>
        EmailProviderConfiguration GetEmailProviderConfiguration();

        /// <summary>
        /// Read block data from local data, or from provider
        /// </summary>
        Dictionary<string, EmailBlockStatus> ReadBlockStatusAll(BlockStatusSourceEnum source);

        /// <summary>
        /// Sync the block data from local to the provider
        /// </summary>
        bool SyncSendGridProvider(Dictionary<string, EmailBlockStatus> providerBlocksOverride);

        /// <summary>
        /// Activate the email tracking service.
        /// </summary>
        /// <returns>True if completed successfully, otherwise false.</returns>
        bool Activate(Guid integrationPartnerUid, bool testMode);

        /// <summary>
        /// Deactivate the email tracking service.
        /// </summary>
        /// <returns>True if completed successfully, otherwise false.</returns>
        bool Deactivate(Guid integrationPartnerUid, bool testMode);

        /// <summary>
        /// Groups by provider
        /// </summary>
        Dictionary<NotificationSendGroup, EmailUnsubscribeGroupDto> UnsubscribeGroups();

        /// <summary>
        /// Delete email blocking data from local storage.
        /// </summary>
        bool ResetIsBlocked();
    }
}
