/*
 * Gathers one EmailDependencyStatus per dependency kind, one property for each of the five kinds,
 * so a caller can read every dependency's state from a single object.
 */
namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    public class EmailDependencyStatusesDto
    {
        public EmailDependencyStatus LicenseKey { get; set; }

        public EmailDependencyStatus IntegrationPartner { get; set; }

        public EmailDependencyStatus EmailSendJob { get; set; }

        public EmailDependencyStatus EmailSendJobSchedule { get; set; }

        public EmailDependencyStatus DralanoValutDownloaderJobSchedule { get; set; }
    }
}
