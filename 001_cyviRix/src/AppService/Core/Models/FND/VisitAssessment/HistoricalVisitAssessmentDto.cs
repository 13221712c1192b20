/*
 * One past visit assessment: form, grouping and visit ids, name, text, score and data strings,
 * assessment and visit dates, and display order. It repeats VisitAssessmentDto's fields and adds
 * Count and AllowMulti.
 */
using System;

namespace AppService.Core.Models.FND.VisitAssessment
{
    public class HistoricalVisitAssessmentDto
    {
        public bool AllowMulti { get; set; }
        public Guid AssessmentFormId { get; set; }
        public int Count { get; set; }
        public string Data { get; set; }
        public DateTime Date { get; set; }
        public int DisplayOrder { get; set; }
        public Guid GroupingId { get; set; }
        public string Name { get; set; }
        public string Score { get; set; }
        public string Text { get; set; }
        public Guid VisitAssessmentFormId { get; set; }
        public DateTime VisitDate { get; set; }
        public Guid VisitId { get; set; }
    }
}
