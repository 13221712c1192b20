using System.ComponentModel;

namespace cyviRix.FrameworkBO.Services.Notifications.DependencyStatus.Models
{
	/// <summary>
	/// Sms Dependency Status.
	/// </summary>
	public class SmsDependencyStatus
    {
		/// <summary>
		/// Sms Dependency types.
		/// </summary>
		public enum SmsDependencyType
        {
			/// <summary>
			/// License Key
			/// </summary>
			[Description("License Key")]
			LicenseKey = 1,

			/// <summary>
			/// Integration Partner
			/// </summary>
			[Description("Integration Partner")]
			IntegrationPartner = 2,

			/// <summary>
			/// Sms Send Job
			/// </summary>
			[Description("Notification SMS Message Sender Job")]
			SmsSendJob = 3,

			/// <summary>
			/// Sms Send Job Schedule
			/// </summary>
			[Description("Notification SMS Message Sender Job Schedule")]
			EmailSendJobSchedule = 4,

			/// <summary>
			/// Sms Send Job Schedule
			/// </summary>
			SmsSendJobSchedule = 4,

			/// <summary>
			/// Dralano Vault Downloader Job
			/// </summary>
			[Description("DralanoVault Downloader Job Schedule")]
			DralanoVaultDownloaderJob = 5,

			/// <summary>
			/// Allow Sms Messaging
			/// </summary>
			[Description("Allow Sms Messaging")]
			AllowSmsMessaging=6,
			// The server code names the same dependencies so.
			[Description("License Key")] EnterpriseEmailNotificationLicense = LicenseKey,
			[Description("Integration Partner")] IntegrationPartnerEmail = IntegrationPartner,
			[Description("Notification SMS Message Sender Job")] EmailSendingJob = SmsSendJob,
			[Description("Notification SMS Message Sender Job Schedule")] EmailSendingJobSchedule = SmsSendJobSchedule,
			[Description("DralanoVault Downloader Job Schedule")] DralanoVaultDownloaderJobSchedule = DralanoVaultDownloaderJob,
		}

		/// <summary>
		/// Get/Set IsEnabled.
		/// </summary>
		public bool IsEnabled { get; set; }

		/// <summary>
		/// Get/Set SmsDependencyType
		/// </summary>
		public SmsDependencyType Type { get; set; }
    }
}
