/*
 * Describes one visit that failed to archive, for the audit XML.
 */
using System;

namespace cyviRix.FrameworkBO.ArchiveNote
{
    public class ArchiveNoteErrorDto
    {
        public string PatientName { get; set; }

        public string VisitDate { get; set; }

        public Guid VisitUid { get; set; }

        public string Error { get; set; }
    }
}
