/*
 * Reports whether each of five prerequisites for sending SMS messages is switched on, as one
 * SmsDependencyStatus per prerequisite carrying a Type and an IsEnabled flag.
 * SmsDependencyStatuses runs the five public checks and stores each result in a property of
 * SmsDependencyStatusesDto, and any check may also be called on its own. The licence is checked
 * through the notification configuration and the integration partner through its repository. The
 * sender job, its schedule and the downloader schedule are read by fixed SystemGuid keys, and each
 * counts as enabled when Inactive is false. Each call reads afresh, and nothing is cached.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.DependencyStatus.Models;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Services.Notifications.DependencyStatus
{
	/// <summary>
	/// Sms Dependency Status Lookup Service.
	/// </summary>
	public class SmsDependencyStatusLookupService : ISmsDependencyStatusLookupService
    {
        
        /// <summary>
        /// Injected dependencies; jobScheduleRepository is shared by the SMS sender schedule check
        /// and the downloader schedule check.
        /// </summary>
        private readonly IJobRepository jobRepository;
        private readonly IJobScheduleRepository jobScheduleRepository;
        private readonly INotificationSmsMessageIntegrationPartnerRepository notificationSmsMessageIntegrationPartnerRepository;
        private readonly INotificationConfiguration notificationConfiguration;

		/// <summary>
		/// Sms Dependency Status Lookup Service.
		/// </summary>
		public SmsDependencyStatusLookupService(IJobRepository jobRepository,
                                                IJobScheduleRepository jobScheduleRepository,
                                                INotificationSmsMessageIntegrationPartnerRepository notificationSmsMessageIntegrationPartnerRepository,
                                                INotificationConfiguration notificationConfiguration)
        {
            this.jobRepository = jobRepository;
            this.jobScheduleRepository = jobScheduleRepository;
            this.notificationSmsMessageIntegrationPartnerRepository = notificationSmsMessageIntegrationPartnerRepository;
            this.notificationConfiguration = notificationConfiguration;
        }

		/// <summary>
		/// Sms Dependency Status.
		/// </summary>
		public SmsDependencyStatusesDto SmsDependencyStatuses()
        {
            // Fills the DTO by running the five checks in declaration order, each against live
            // data.
            var smsDependencyStatusDto = new SmsDependencyStatusesDto()
            {
                LicenseKey = GetLicenseKeyDependencyStatus(),
                IntegrationPartner = GetIntegrationPartnerDependencyStatus(),
                SmsSendJob = GetSmsSenderJobDependencyStatus(),
                SmsSendJobSchedule = GetSmsSenderJobScheduleDependencyStatus(),
                DralanoValutDownloaderJobSchedule = GetDralanoVaultDownloaderJobDependencyStatus()
            };
            return smsDependencyStatusDto;
        }

		/// <summary>
		/// Sms Dependency Status.
		/// </summary>
		public SmsDependencyStatus GetLicenseKeyDependencyStatus()
        {
            // Uses the SMS texting licence test of the notification configuration, not the email
            // one.
            var smsDependencyStatusIsEnabled = this.notificationConfiguration.IsSMSTextingLicenseValid();
            var smsLicenseKeyDependencyStatus = new SmsDependencyStatus
            {
                Type = SmsDependencyStatus.SmsDependencyType.LicenseKey,
                IsEnabled = smsDependencyStatusIsEnabled
            };
            return smsLicenseKeyDependencyStatus;
        }

		/// <summary>
		/// Sms Dependency Status.
		/// </summary>
		public SmsDependencyStatus GetIntegrationPartnerDependencyStatus()
        {
            // Partner state is a boolean taken straight from the SMS integration partner
            // repository, and no record is loaded.
            var smsDependencyStatusIsEnabled = this.notificationSmsMessageIntegrationPartnerRepository.IsSmsMessageEnabled();
            var smsDependencyStatus = new SmsDependencyStatus
            {
                Type = SmsDependencyStatus.SmsDependencyType.IntegrationPartner,
                IsEnabled = smsDependencyStatusIsEnabled
            };
            return smsDependencyStatus;
        }

		/// <summary>
		/// Sms Dependency Status.
		/// </summary>
		public SmsDependencyStatus GetSmsSenderJobDependencyStatus()
        {
            // Reads the sender job by its fixed SystemGuid key; an active job (Inactive false)
            // gives IsEnabled true.
            var smsSendJob = this.jobRepository.Read(SystemGuid.NotificationSmsMessageSenderJob);
            var smsDependencyStatusIsEnabled = smsSendJob.Inactive == false;
            var smsDependencyStatus = new SmsDependencyStatus
            {
                Type = SmsDependencyStatus.SmsDependencyType.SmsSendJob,
                IsEnabled = smsDependencyStatusIsEnabled
            };
            return smsDependencyStatus;
        }

		/// <summary>
		/// Checks the SMS sender job schedule, which is a separate record from the job. The Type
		/// given is EmailSendJobSchedule, which has the same value 4 as SmsSendJobSchedule, so
		/// comparing Type with either member gives true.
		/// </summary>
		public SmsDependencyStatus GetSmsSenderJobScheduleDependencyStatus()
        {
            var smsJobSchedule = this.jobScheduleRepository.Read(SystemGuid.NotificationSmsMessageSenderJobSchedule);
            var smsJobSmsSendJobScheduleIsEnabled = smsJobSchedule.Inactive == false;
            var smsDependencyStatus = new SmsDependencyStatus
            {
                Type = SmsDependencyStatus.SmsDependencyType.EmailSendJobSchedule,
                IsEnabled = smsJobSmsSendJobScheduleIsEnabled
            };
            return smsDependencyStatus;
        }

		/// <summary>
		/// The downloader schedule is read from the schedule repository and reported with Type
		/// DralanoVaultDownloaderJob, value 5.
		/// </summary>
		public SmsDependencyStatus GetDralanoVaultDownloaderJobDependencyStatus()
        {
            var dralanoVaultDownloaderJobSchedule = this.jobScheduleRepository.Read(SystemGuid.DralanoVaultDownloaderJobSchedule);
            var dralanoVaultDownloaderJobScheduleIsEnabled = dralanoVaultDownloaderJobSchedule.Inactive == false;
            var smsDependencyStatus = new SmsDependencyStatus
            {
                Type = SmsDependencyStatus.SmsDependencyType.DralanoVaultDownloaderJob,
                IsEnabled = dralanoVaultDownloaderJobScheduleIsEnabled
            };
            return smsDependencyStatus;
        }
    }
}
