/*
 * Holds one appointment with its patient, provider, service site and calendar. It also carries the
 * display names of patient, provider and site, so a reader needs no further lookup for them.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Appointment_OutOfDate_DTO : FrameworkBO.Server.InteliChart.Infrastructure.IHaveAPatient
    {
        public Guid AppointmentUid { get; set; }
        public Guid PersonUid { get; set; }
        public bool PatientInactive { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }
        public Guid ProviderUid { get; set; }
        public string ProviderFirstName { get; set; }
        public string ProviderLastName { get; set; }
        public Guid ServiceSiteUid { get; set; }
        public string ServiceSiteName { get; set; }
        /// <summary>
        /// Type and status ids are nullable, so an appointment without either carries null rather
        /// than an empty Guid.
        /// </summary>
        public Guid? AppointmentTypeUid { get; set; }
        public Guid? AppointmentStatusUid { get; set; }
        public Guid CalendarUid { get; set; }
        public string Notes { get; set; }
        public string reason { get; set; }
        public bool IsCanceledStatus { get; set; }
        public DateTime LastModifiedDate { get; set; }
    }
}
