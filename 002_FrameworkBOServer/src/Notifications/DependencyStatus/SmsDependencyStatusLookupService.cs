/*
 * Reports whether each setting that SMS notifications depend on is enabled. SmsDependencyStatuses
 * builds a SmsDependencyStatusesDto from five separate checks read at call time. These are the
 * texting license from configuration, SMS enablement from the integration partner repository, and
 * the Inactive flag of the SMS sender job, its schedule and the vault downloader schedule. It
 * follows the same pattern as the email lookup but has no interrupt decision.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Services.Notifications.DependencyStatus.Models;

namespace FrameworkBO.Server.Notifications.DependencyStatus
{
    public class SmsDependencyStatusLookupService : ISmsDependencyStatusLookupService
    {
        private readonly IJobRepository jobRepository;
        private readonly IJobScheduleRepository jobScheduleRepository;
        private readonly INotificationSmsMessageIntegrationPartnerRepository notificationSmsMessageIntegrationPartnerRepository;
        private readonly INotificationConfiguration notificationConfiguration;

        public SmsDependencyStatusLookupService(
            IJobRepository jobRepository,
            IJobScheduleRepository jobScheduleRepository,
            INotificationSmsMessageIntegrationPartnerRepository notificationSmsMessageIntegrationPartnerRepository,
            INotificationConfiguration notificationConfiguration)
        {
            this.jobRepository = jobRepository;
            this.jobScheduleRepository = jobScheduleRepository;
            this.notificationSmsMessageIntegrationPartnerRepository = notificationSmsMessageIntegrationPartnerRepository;
            this.notificationConfiguration = notificationConfiguration;
        }

        public SmsDependencyStatusesDto SmsDependencyStatuses()
        {
            // Each getter queries its source again, so two calls can differ if settings change
            // between them.
            var dependencyStatus = new SmsDependencyStatusesDto
            {
                LicenseKey = GetLicenseKeyDependencyStatus(),
                IntegrationPartner = GetIntegrationPartnerDependencyStatus(),
                SmsSendJob = GetSmsSenderJobDependencyStatus(),
                SmsSendJobSchedule = GetSmsSenderJobScheduleDependencyStatus(),
                DralanoValutDownloaderJobSchedule = GetDralanoVaultDownloaderJobDependencyStatus()
            };

            return dependencyStatus;
        }

        public SmsDependencyStatus GetLicenseKeyDependencyStatus()
        {
            // The texting license is checked, but the Type recorded is the enum member named
            // EnterpriseEmailNotificationLicense. Readers of the DTO match on that member for this
            // check.
            bool isEnabled = notificationConfiguration.IsSMSTextingLicenseValid();
            return new SmsDependencyStatus
            {
                Type = SmsDependencyStatus.SmsDependencyType.EnterpriseEmailNotificationLicense,
                IsEnabled = isEnabled
            };
        }

        public SmsDependencyStatus GetIntegrationPartnerDependencyStatus()
        {
            // Reports the partner's SMS setting under the member named IntegrationPartnerEmail.
            bool isEnabled = notificationSmsMessageIntegrationPartnerRepository.IsSmsMessageEnabled();
            return new SmsDependencyStatus
            {
                Type = SmsDependencyStatus.SmsDependencyType.IntegrationPartnerEmail,
                IsEnabled = isEnabled
            };
        }

        public SmsDependencyStatus GetSmsSenderJobDependencyStatus()
        {
            // The SMS sender job is read by its fixed system id; it counts as enabled exactly when
            // it is not Inactive.
            JobDto job = jobRepository.Read(SystemGuid.NotificationSmsMessageSenderJob);
            return new SmsDependencyStatus
            {
                Type = SmsDependencyStatus.SmsDependencyType.EmailSendingJob,
                IsEnabled = !job.Inactive
            };
        }

        public SmsDependencyStatus GetSmsSenderJobScheduleDependencyStatus()
        {
            // Reads the schedule for the SMS sender job, not the job itself; an active job with an
            // inactive schedule shows up here.
            JobScheduleDto job = jobScheduleRepository.Read(SystemGuid.NotificationSmsMessageSenderJobSchedule);
            return new SmsDependencyStatus
            {
                Type = SmsDependencyStatus.SmsDependencyType.EmailSendingJobSchedule,
                IsEnabled = !job.Inactive
            };
        }

        public SmsDependencyStatus GetDralanoVaultDownloaderJobDependencyStatus()
        {
            // Uses the same vault downloader schedule id as the email lookup, so both reports
            // always agree on this entry.
            JobScheduleDto job = jobScheduleRepository.Read(SystemGuid.DralanoVaultDownloaderJobSchedule);
            return new SmsDependencyStatus
            {
                Type = SmsDependencyStatus.SmsDependencyType.DralanoVaultDownloaderJobSchedule,
                IsEnabled = !job.Inactive
            };
        }
    }
}
