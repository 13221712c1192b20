/*
 * Reports whether each setting that email notifications depend on is enabled, and uses that report
 * to decide whether a statement batch should be interrupted. EmailDependencyStatuses gathers five
 * checks: license validity from configuration, integration partner sending from its repository,
 * and the Inactive flag of the email sender job, its schedule and the vault downloader schedule.
 * The public interrupt method reads the current statuses and passes them to an internal overload.
 * That overload acts only on new batches of the statements process type and builds a message
 * listing every dependency found disabled.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Prm.BusinessObject;
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.Notifications.DependencyStatus
{
    public class EmailDependencyStatusLookupService : IEmailDependencyStatusLookupService
    {
        private readonly IJobRepository jobRepository;
        private readonly IJobScheduleRepository jobScheduleRepository;
        private readonly INotificationEmailIntegrationPartnerRepository notificationEmailIntegrationPartnerRepository;
        private readonly INotificationConfiguration notificationConfiguration;

        public EmailDependencyStatusLookupService(
            IJobRepository jobRepository,
            IJobScheduleRepository jobScheduleRepository,
            INotificationEmailIntegrationPartnerRepository notificationEmailIntegrationPartnerRepository,
            INotificationConfiguration notificationConfiguration)
        {
            this.jobRepository = jobRepository;
            this.jobScheduleRepository = jobScheduleRepository;
            this.notificationEmailIntegrationPartnerRepository = notificationEmailIntegrationPartnerRepository;
            this.notificationConfiguration = notificationConfiguration;
        }

        public EmailDependencyStatusesDto EmailDependencyStatuses()
        {
            // Each property is read fresh from configuration or a repository on every call;
            // nothing is cached.
            var dependencyStatus = new EmailDependencyStatusesDto
            {
                LicenseKey = GetLicenseKeyDependencyStatus(),
                IntegrationPartner = GetIntegrationPartnerDependencyStatus(),
                EmailSendJob = GetEmailSenderJobDependencyStatus(),
                EmailSendJobSchedule = GetEmailSenderJobScheduleDependencyStatus(),
                DralanoValutDownloaderJobSchedule = GetDralanoVaultDownloaderJobDependencyStatus()
            };

            return dependencyStatus;
        }

        public EmailDependencyStatus GetLicenseKeyDependencyStatus()
        {
            bool isEnabled = notificationConfiguration.IsEmailLicenseValid();
            return new EmailDependencyStatus
            {
                Type = EmailDependencyStatus.EmailDependencyType.EnterpriseEmailNotificationLicense,
                IsEnabled = isEnabled
            };
        }

        public EmailDependencyStatus GetIntegrationPartnerDependencyStatus()
        {
            bool isEnabled = notificationEmailIntegrationPartnerRepository.IsEmailSendingEnabled();
            return new EmailDependencyStatus
            {
                Type = EmailDependencyStatus.EmailDependencyType.IntegrationPartnerEmail,
                IsEnabled = isEnabled
            };
        }

        public EmailDependencyStatus GetEmailSenderJobDependencyStatus()
        {
            // The sender job is read by its fixed system id; it counts as enabled exactly when it
            // is not Inactive.
            JobDto job = jobRepository.Read(SystemGuid.NotificationEmailSenderJob);
            return new EmailDependencyStatus
            {
                Type = EmailDependencyStatus.EmailDependencyType.EmailSendingJob,
                IsEnabled = !job.Inactive
            };
        }

        public EmailDependencyStatus GetEmailSenderJobScheduleDependencyStatus()
        {
            JobScheduleDto job = jobScheduleRepository.Read(SystemGuid.NotificationEmailSenderJobSchedule);
            return new EmailDependencyStatus
            {
                Type = EmailDependencyStatus.EmailDependencyType.EmailSendingJobSchedule,
                IsEnabled = !job.Inactive
            };
        }

        public EmailDependencyStatus GetDralanoVaultDownloaderJobDependencyStatus()
        {
            // Read from the job schedule repository, not the job repository, unlike the send job
            // check.
            JobScheduleDto job = jobScheduleRepository.Read(SystemGuid.DralanoVaultDownloaderJobSchedule);
            return new EmailDependencyStatus
            {
                Type = EmailDependencyStatus.EmailDependencyType.DralanoVaultDownloaderJobSchedule,
                IsEnabled = !job.Inactive
            };
        }

        public InteruptStatementResponse InteruptWhereEmailNotificationInactiveForStatementBatches(
            InteruptStatementRequest interuptStatementRequest)
        {
            EmailDependencyStatusesDto dependencies = EmailDependencyStatuses();
            // The internal overload takes the statuses as an argument, so the decision can be made
            // on any given set without reading repositories.
            return InteruptWhereEmailNotificationInactiveForStatementBatches(interuptStatementRequest, dependencies);
        }

        internal InteruptStatementResponse InteruptWhereEmailNotificationInactiveForStatementBatches(
            InteruptStatementRequest interuptStatementRequest,
            EmailDependencyStatusesDto dependencies)
        {
            // Default answer of no interrupt and a null message; every early exit returns it
            // unchanged.
            InteruptStatementResponse interuptStatementResponse = new InteruptStatementResponse
            {
                Interupt = false,
                Message = null
            };

            // Batches that are not new are never interrupted.
            if (!interuptStatementRequest.IsNew)
            {
                return interuptStatementResponse;
            }

            // Only the statements batch process type is checked; any other type passes.
            if (interuptStatementRequest.BatchProcessTypeUid != SystemGuid.StatementsBatchProcessTypeUid)
            {
                return interuptStatementResponse;
            }

            List<string> issues = new List<string>();

            // Checks are appended in a fixed order, each indented by five spaces, so the message
            // lists them in this order.
            if (!dependencies.LicenseKey.IsEnabled)
            {
                issues.Add("     License Key");
            }

            if (!dependencies.IntegrationPartner.IsEnabled)
            {
                issues.Add("     Integration Partner");
            }

            if (!dependencies.EmailSendJob.IsEnabled)
            {
                issues.Add("     Email Send Job");
            }

            if (!dependencies.EmailSendJobSchedule.IsEnabled)
            {
                issues.Add("     Email Send Job Schedule");
            }

            if (!dependencies.DralanoValutDownloaderJobSchedule.IsEnabled)
            {
                issues.Add("     Dralano Vault Downloader Job Schedule");
            }

            // If all five are enabled, the batch goes ahead with no message.
            if (issues.Count == 0)
            {
                return interuptStatementResponse;
            }

            // Example: with the license and send job disabled, the message is the header line, a
            // blank line, then "     License Key" and "     Email Send Job" on separate lines.
            string problems = string.Join(Environment.NewLine, issues);
            string message =
                "One or more email settings are not enabled." + Environment.NewLine + Environment.NewLine + problems;

            interuptStatementResponse.Interupt = true;
            interuptStatementResponse.Message = message;

            return interuptStatementResponse;
        }
    }
}
