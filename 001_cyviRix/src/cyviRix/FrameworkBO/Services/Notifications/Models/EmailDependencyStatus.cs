/*
 * Holds whether one email-sending dependency is enabled, tagged with which of five dependency
 * kinds it is, and each kind carries display text in its Description attribute.
 */
using System.ComponentModel;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    public class EmailDependencyStatus
    { 
        public bool IsEnabled { get; set; }

        public EmailDependencyType Type { get; set; }

        /// <summary>
        /// Only five distinct numbers, 1 to 5, exist here, because the second set of names are
        /// aliases. EmailSendingJob equals EmailSendJob, so both parse to the same value, and
        /// ToString on that value may print either name.
        /// </summary>
        public enum EmailDependencyType
        {
            [Description("License Key")]
            LicenseKey = 1, 
            [Description("Integration Partner")]
            IntegrationPartner = 2,
            [Description("Notification Email Sender Job")]
            EmailSendJob = 3,
            [Description("Notification Email Sender Job Schedule")]
            EmailSendJobSchedule = 4,
            [Description("DralanoVault Downloader Job Schedule")]
            DralanoVaultDownloaderJob = 5,
            // The server code names the same dependencies so.
            [Description("License Key")] EnterpriseEmailNotificationLicense = LicenseKey,
            [Description("Integration Partner")] IntegrationPartnerEmail = IntegrationPartner,
            [Description("Notification Email Sender Job")] EmailSendingJob = EmailSendJob,
            [Description("Notification Email Sender Job Schedule")] EmailSendingJobSchedule = EmailSendJobSchedule,
            [Description("DralanoVault Downloader Job Schedule")] DralanoVaultDownloaderJobSchedule = DralanoVaultDownloaderJob
        }
    }
}
