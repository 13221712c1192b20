/*
 * Reports whether each of five prerequisites for sending email is switched on, returning one
 * EmailDependencyStatus per prerequisite with its Type and an IsEnabled flag.
 * EmailDependencyStatuses calls the five public check methods in turn and puts each result in its
 * own property of EmailDependencyStatusesDto, though each check can also be called on its own. The
 * licence check asks the notification configuration and the integration partner check asks its
 * repository. The three job checks read a job or job schedule by a fixed SystemGuid key and count
 * it as enabled when Inactive is false. Nothing is cached, so every call reads current state.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.DependencyStatus.Models;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Services.Notifications.DependencyStatus
{
	/// <summary>
	/// Email Dependency Status Lookup Service.
	/// </summary>
	public class EmailDependencyStatusLookupService : IEmailDependencyStatusLookupService
    {
        
        /// <summary>
        /// Injected sources read by the checks; each check uses one of them, and
        /// jobScheduleRepository serves both the email sender schedule check and the downloader
        /// schedule check.
        /// </summary>
        private readonly IJobRepository jobRepository;
        private readonly IJobScheduleRepository jobScheduleRepository;
        private readonly INotificationEmailIntegrationPartnerRepository notificationEmailIntegrationPartnerRepository;
        private readonly INotificationConfiguration notificationConfiguration;

        /// <summary>
        /// Email Dependency Status Lookup Service.
        /// </summary>
        public EmailDependencyStatusLookupService(IJobRepository jobRepository, 
                                                  IJobScheduleRepository jobScheduleRepository,
                                                  INotificationEmailIntegrationPartnerRepository notificationEmailIntegrationPartnerRepository,
                                                  INotificationConfiguration notificationConfiguration)
        {
            this.jobRepository = jobRepository;
            this.jobScheduleRepository = jobScheduleRepository;
            this.notificationEmailIntegrationPartnerRepository = notificationEmailIntegrationPartnerRepository;
            this.notificationConfiguration = notificationConfiguration;
        }

		/// <summary>
		/// Get Email Dependency Status.
		/// </summary>
        public EmailDependencyStatusesDto EmailDependencyStatuses()
        {
            // Builds a new DTO from five fresh reads in declaration order, so two calls a moment
            // apart can differ if a job or setting changes in between.
            var emailDependencyStatusDto = new EmailDependencyStatusesDto()
            {
                LicenseKey = GetLicenseKeyDependencyStatus(),
                IntegrationPartner = GetIntegrationPartnerDependencyStatus(),
                EmailSendJob = GetEmailSenderJobDependencyStatus(),
                EmailSendJobSchedule = GetEmailSenderJobScheduleDependencyStatus(),
                DralanoValutDownloaderJobSchedule = GetDralanoVaultDownloaderJobDependencyStatus()
            };
            return emailDependencyStatusDto;
        }

		/// <summary>
		/// Email License key.
		/// </summary>
		public EmailDependencyStatus GetLicenseKeyDependencyStatus()
        {
            // Licence state comes from configuration, so this check loads no job or schedule
            // record.
            var emailDependencyStatusIsEnabled = this.notificationConfiguration.IsEmailLicenseValid();
            var emailLicenseKeyDependencyStatus = new EmailDependencyStatus
            {
                Type = EmailDependencyStatus.EmailDependencyType.LicenseKey,
                IsEnabled = emailDependencyStatusIsEnabled
            };
            return emailLicenseKeyDependencyStatus;
        }

		/// <summary>
		/// Get Integration Partner.
		/// </summary>
		public EmailDependencyStatus GetIntegrationPartnerDependencyStatus()
        {
            // The repository returns the boolean directly, and no record is loaded here.
            var emailDependencyStatusIsEnabled = this.notificationEmailIntegrationPartnerRepository.IsEmailSendingEnabled();
            var emailDependencyStatus = new EmailDependencyStatus {
                Type = EmailDependencyStatus.EmailDependencyType.IntegrationPartner,
                IsEnabled = emailDependencyStatusIsEnabled
            };
            return emailDependencyStatus;
        }

		/// <summary>
		/// Get Email Sender Job Dependency status.
		/// </summary>
		public EmailDependencyStatus GetEmailSenderJobDependencyStatus()
        {
            // Reads the job record by a fixed SystemGuid key; IsEnabled is the negation of its
            // Inactive flag, so an active job reports true.
            var emailSendJob = this.jobRepository.Read(SystemGuid.NotificationEmailSenderJob);
            var emailDependencyStatusIsEnabled = emailSendJob.Inactive == false;
            var emailDependencyStatus = new EmailDependencyStatus
            {
                Type = EmailDependencyStatus.EmailDependencyType.EmailSendJob,
                IsEnabled = emailDependencyStatusIsEnabled
            };
            return emailDependencyStatus;
        }

		/// <summary>
		/// Get Email Sender Job Schedule dependencies.
		/// </summary>
		public EmailDependencyStatus GetEmailSenderJobScheduleDependencyStatus()
        {
            // The schedule is a separate record from the job, so the job can be active while its
            // schedule is inactive; each is reported on its own.
            var emailJobSchedule = this.jobScheduleRepository.Read(SystemGuid.NotificationEmailSenderJobSchedule);
            var emailJobEmailSendJobScheduleIsEnabled = emailJobSchedule.Inactive == false;
            var emailDependencyStatus = new EmailDependencyStatus
            {
                Type = EmailDependencyStatus.EmailDependencyType.EmailSendJobSchedule,
                IsEnabled = emailJobEmailSendJobScheduleIsEnabled
            };
            return emailDependencyStatus;
        }


		/// <summary>
		/// Get Dralano vault downloader job dependencies.
		/// </summary>
		public EmailDependencyStatus GetDralanoVaultDownloaderJobDependencyStatus()
        {
            // Reads a job schedule, not a job, although the Type assigned is
            // DralanoVaultDownloaderJob (value 5); the DTO property that holds it is
            // DralanoValutDownloaderJobSchedule.
            var dralanoVaultDownloaderJobSchedule = this.jobScheduleRepository.Read(SystemGuid.DralanoVaultDownloaderJobSchedule);
            var dralanoVaultDownloaderJobScheduleIsEnabled = dralanoVaultDownloaderJobSchedule.Inactive == false;
            var emailDependencyStatus = new EmailDependencyStatus
            {
                Type = EmailDependencyStatus.EmailDependencyType.DralanoVaultDownloaderJob,
                IsEnabled = dralanoVaultDownloaderJobScheduleIsEnabled
            };
            return emailDependencyStatus;
        }
    }
}
