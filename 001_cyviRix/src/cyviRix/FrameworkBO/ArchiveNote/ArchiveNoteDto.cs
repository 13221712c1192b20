/*
 * Carries one visit returned by the archive query: the IDs, dates and names used to name the PDF
 * and to report failures.
 */
using System;

namespace cyviRix.FrameworkBO.ArchiveNote
{
    public class ArchiveNoteDto
    {
        public Guid VisitUid { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public Guid PatientUid { get; set; }
        public string VisitDate { get; set; }
        public DateTime CompletedDate { get; set; }
        public Guid? RenderingProviderUid { get; set; }
        public Guid ClinicalNoteTypeUid { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsAddendum { get; set; }
        /// <summary>
        /// Gives "Last, First"; with LastName null it falls back to FirstName, or to an empty
        /// string when both are null.
        /// </summary>
        public string FullName => LastName != null ? $"{LastName}, {FirstName}" : FirstName ?? "";
    }
}
