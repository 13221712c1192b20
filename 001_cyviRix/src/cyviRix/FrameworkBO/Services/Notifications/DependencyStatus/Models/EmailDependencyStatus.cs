using System.ComponentModel;

namespace cyviRix.FrameworkBO.Services.Notifications.DependencyStatus.Models
{
	/// <summary>
    /// Each of these business scenarios must ensure that all configurations/dependencies are in place for email sending -
	/// 1) License Key
	/// 2) Integration Partner (type of integration partner)
	/// 3) Notification Email Sender Job
	/// 4) Notification Email Sender Job Schedule
	/// 5) Dralano Vault Downloader Job Schedule
	/// </summary>
	public class EmailDependencyStatusesDto
    {
		
		/// <summary>
		/// License Key Status
		/// </summary>
		public EmailDependencyStatus LicenseKey { get; set; }

		/// <summary>
		/// Integration Partner Status
		/// </summary>
		public EmailDependencyStatus IntegrationPartner { get; set; }

		/// <summary>
		/// Email Send Job Status
		/// </summary>
		public EmailDependencyStatus EmailSendJob { get; set; }

		/// <summary>
		/// Email Send Job Schedule Status
		/// </summary>
		public EmailDependencyStatus EmailSendJobSchedule { get; set; }

        /// <summary>
		/// Dralano Vault Downloader Job Schedule Status
		/// </summary>
		public EmailDependencyStatus DralanoValutDownloaderJobSchedule { get; set; }
    }

    /// <summary>
    /// Dependency status of the various system requirements for email sending to take place
    /// </summary>
    public class EmailDependencyStatus
    {

		/// <summary>
		/// Email dependency types.
		/// </summary>
		public enum EmailDependencyType
        {
			/// <summary>
			/// License Key.
			/// </summary>
			[Description("License Key")]
			LicenseKey = 1,

			/// <summary>
			/// Integration Partner.
			/// </summary>
			[Description("Integration Partner")]
			IntegrationPartner = 2,

			/// <summary>
			/// Email Send Job.
			/// </summary>
			[Description("Notification Email Sender Job")]
			EmailSendJob = 3,

			/// <summary>
			/// Email Send Job Schedule.
			/// </summary>
			[Description("Notification Email Sender Job Schedule")]
			EmailSendJobSchedule = 4,

			/// <summary>
			/// Dralano Vault Downloader Job.
			/// </summary>
			[Description("DralanoVault Downloader Job Schedule")]
			DralanoVaultDownloaderJob = 5,
        }

		/// <summary>
		/// Get/Set IsEnabled.
		/// </summary>
		public bool IsEnabled { get; set; }

		/// <summary>
		/// Get/Set EmailDependencyType.
		/// </summary>
		public EmailDependencyType Type { get; set; }
    }
}
