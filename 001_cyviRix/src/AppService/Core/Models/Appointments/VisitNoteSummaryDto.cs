/*
 * Summarizes one clinical note of a visit: appointment, visit and patient links, note type as both
 * number and string id, visit date and completion flag.
 */
using System;

namespace AppService.Core.Models.Appointments
{
    public class VisitNoteSummaryDto
    {
        public string AppointmentId { get; set; }
        public int ClinicalNoteType { get; set; }
        public string ClinicalNoteTypeId { get; set; }
        public bool IsCompleted { get; set; }
        public Guid PatientId { get; set; }
        public string PatientName { get; set; }
        public DateTime VisitDate { get; set; }
        public Guid VisitId { get; set; }
    }
}
