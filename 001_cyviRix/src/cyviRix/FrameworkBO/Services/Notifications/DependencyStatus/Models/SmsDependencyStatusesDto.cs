namespace cyviRix.FrameworkBO.Services.Notifications.DependencyStatus.Models
{
	/// <summary>
	/// Holds one status for each SMS dependency. The downloader property keeps the "Valut" spelling
	/// used by the email DTO.
	/// </summary>
	public class SmsDependencyStatusesDto
    {
		/// <summary>
		/// License Key Status.
		/// </summary>
		public SmsDependencyStatus LicenseKey { get; set; }

		/// <summary>
		/// Integration Partner Status.
		/// </summary>
		public SmsDependencyStatus IntegrationPartner { get; set; }

		/// <summary>
		/// Sms Send Job Status.
		/// </summary>
		public SmsDependencyStatus SmsSendJob { get; set; }

		/// <summary>
		/// Sms Send Job schedule Status.
		/// </summary>
		public SmsDependencyStatus SmsSendJobSchedule { get; set; }

		/// <summary>
		/// Dralano Valut DownLoader Job Schedule Status.
		/// </summary>
		public SmsDependencyStatus DralanoValutDownloaderJobSchedule { get; set; }
    }
}
