/*
 * A patient problem entry with HTML notes, untyped RTF notes, an inactive flag, and a visit
 * diagnosis id kept as a string.
 */
using System;

namespace AppService.Core.Models.DocBuddy
{
    public class DocBuddyPatientProblemHxDto
    {
        public bool Inactive { get; set; }
        public string NotesHTML { get; set; }
        public object NotesRTF { get; set; }
        public Guid PatientProblemUid { get; set; }
        public string VisitDiagnosisUid { get; set; }
    }
}
