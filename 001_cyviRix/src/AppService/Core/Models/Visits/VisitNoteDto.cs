/*
 * Summarizes a visit for its note, keyed by VisitId: appointment details, clinical note type,
 * provider, service site, status and who last modified it.
 */
using System;

namespace AppService.Core.Models.Visits
{
    public class VisitNoteDto
    {
        public string AppointmentId { get; set; }
        public string AppointmentReason { get; set; }
        public string AppointmentScheduleType { get; set; }
        public string AppointmentStatusId { get; set; }
        public string AppointmentTypeId { get; set; }
        public string ClinicalNoteType { get; set; }
        public string ClinicalNoteTypeId { get; set; }
        public string LastModifiedByName { get; set; }
        /// <summary>
        /// Typed as object, so it can hold any value and readers must cast or inspect it before
        /// use.
        /// </summary>
        public object PatientInfoDto { get; set; }
        public string ProviderId { get; set; }
        public string ProviderName { get; set; }
        /// <summary>
        /// Null when no service site is set, unlike VisitId, which always has a value.
        /// </summary>
        public Guid? ServiceSiteId { get; set; }
        public string ServiceSiteName { get; set; }
        public Guid VisitId { get; set; }
        public string VisitStatus { get; set; }
    }
}
