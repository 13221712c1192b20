/*
 * Represents an education form on a patient's visit, keeping form, attachment and report ids as
 * strings but patient and visit ids as Guids. PrintedDate alone among the dates is nullable.
 */
using System;

namespace AppService.Core.Models.FND.Documents
{
    public class FndEduFormDto
    {
        public string AttachmentId { get; set; }
        public bool IsDrugscreeningRequired { get; set; }
        public bool IsVisitCompleted { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public Guid PatientId { get; set; }
        public DateTime? PrintedDate { get; set; }
        public string ReportId { get; set; }
        public DateTime VisitDate { get; set; }
        public string VisitEduFormId { get; set; }
        public Guid VisitId { get; set; }
    }
}
